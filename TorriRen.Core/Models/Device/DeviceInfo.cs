using MvvmCross;

namespace TorriRen.Core.Models.Device
{
    /// <summary>
    /// Device details; nothing reads any yet.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class DeviceInfo
    {
    }
}
