/*
 * Exposes a platform busy spinner to shared code through one read-write IsRunning flag.
 */
using MvvmCross;

namespace TorriRen.Core.Adapters
{
    [Preserve(AllMembers = true)]
    public interface IActivityIndicatorViewAdapter
    {
        bool IsRunning { get; set; }
    }
}
