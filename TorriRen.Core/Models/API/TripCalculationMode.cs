/*
 * Chooses how trips are calculated, by driving or by working; Driving is the default value.
 */
using MvvmCross;

namespace TorriRen.Core.Models.API
{
    [Preserve(AllMembers = true)]
    public enum TripCalculationMode
    {
        Driving,
        Working
    }
}
