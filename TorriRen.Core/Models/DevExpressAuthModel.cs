using MvvmCross;

namespace TorriRen.Core.Models
{
    /// <summary>
    /// Login data left behind by the previous app version, restored once on the login screen.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class DevExpressAuthModel
    {
        public string Username { get; set; }

        public string Password { get; set; }

        public bool SaveLoginInfo { get; set; }

        public string Domain { get; set; }
    }
}
