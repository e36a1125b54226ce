/*
 * Supplies the running app's version string to shared code, read-only.
 */
using MvvmCross;

namespace TorriRen.Core.Adapters
{
    [Preserve(AllMembers = true)]
    public interface IAppInfoAdapter
    {
        string AppVersion { get; }
    }
}
