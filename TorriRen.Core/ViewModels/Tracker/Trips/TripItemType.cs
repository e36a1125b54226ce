/*
 * Names five trip item kinds, from a summary through a runtime summary.
 */
using MvvmCross;

namespace TorriRen.Core.ViewModels.Tracker.Trips
{
    [Preserve(AllMembers = true)]
    public enum TripItemType
    {
        Summary,
        Driving,
        Staying,
        Runtime,
        RuntimeSummary
    }
}
