/*
 * Status values for a trip: Staying, Working or Driving; Staying is the default.
 */
using MvvmCross;
using TorriRen.Core.ViewModels.Tracker.Trips;

namespace TorriRen.Core.Models.API
{
    [Preserve(AllMembers = true)]
    public enum TripStatus
    {
        Staying,
        Working,
        Driving
    }
}
