using MvvmCross;

namespace TorriRen.Core.Models.Device
{
    /// <summary>
    /// The operating system the app runs on.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class OSInfo
    {
        public OSType Type { get; set; }
    }
}
