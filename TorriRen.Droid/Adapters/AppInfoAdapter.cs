using System.Reflection;
using MvvmCross;
using TorriRen.Core.Adapters;

namespace TorriRen.Droid.Adapters
{
    /// <summary>
    /// The version the app was built with.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class AppInfoAdapter : IAppInfoAdapter
    {
        public string AppVersion => typeof(AppInfoAdapter).Assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion.Split('+')[0];
    }
}
