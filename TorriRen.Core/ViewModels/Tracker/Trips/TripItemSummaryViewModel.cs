/*
 * A summary row for a trip timeline, holding the total duration, parking duration and distance. It
 * has no time or place of its own, so Time is zero and Position is GeoPosition.Empty.
 */
using MvvmCross;

using TorriRen.Core.Adapters;
using TorriRen.Core.Models;

using System;
using System.Threading.Tasks;

namespace TorriRen.Core.ViewModels.Tracker.Trips
{
    [Preserve(AllMembers = true)]
    public class TripItemSummaryViewModel : TripItemViewModelBase
    {
        public TimeSpan Time => TimeSpan.Zero;

        public override TripItemType Type => TripItemType.Summary;

        public override GeoPosition Position => GeoPosition.Empty;


        public TimeSpan Duration { get; }

        public TimeSpan ParkingDuration { get; }

        public double Distance { get; }


        public TripItemSummaryViewModel(ILocaleAdapter localeAdapter,
                                        IDeviceInfoAdapter deviceInfoAdapter,
                                        TimeSpan duration,
                                        TimeSpan parkingDuration,
                                        double distance) : base(localeAdapter, deviceInfoAdapter)
        {
            Duration = duration;
            ParkingDuration = parkingDuration;
            Distance = distance;
        }


        /// <summary>
        /// This completes at once, because a summary has no address to resolve.
        /// </summary>
        protected override Task LoadDetailsAsync()
        {
            return Task.CompletedTask;
        }
    }
}
