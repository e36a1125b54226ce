/*
 * A runtime summary row for a trip timeline, holding the total runtime and a battery value. It has
 * no time or place of its own, so Time is zero, Position is GeoPosition.Empty and there are no
 * details to load.
 */
using MvvmCross;

using TorriRen.Core.Adapters;
using TorriRen.Core.Models;

using System;
using System.Threading.Tasks;

namespace TorriRen.Core.ViewModels.Tracker.Trips
{
    [Preserve(AllMembers = true)]
    public class TripItemRuntimeSummaryViewModel : TripItemViewModelBase
    {
        public TimeSpan Time => TimeSpan.Zero;

        public override TripItemType Type => TripItemType.RuntimeSummary;

        public override GeoPosition Position => GeoPosition.Empty;


        public TimeSpan Runtime { get; }

        /// <summary>
        /// The value is stored as given; the caller sets its unit and range.
        /// </summary>
        public double Battery { get; }


        public TripItemRuntimeSummaryViewModel(ILocaleAdapter localeAdapter,
                                               IDeviceInfoAdapter deviceInfoAdapter,
                                               TimeSpan runtime,
                                               double battery) : base(localeAdapter, deviceInfoAdapter)
        {
            Runtime = runtime;
            Battery = battery;
        }


        protected override Task LoadDetailsAsync()
        {
            return Task.CompletedTask;
        }
    }
}
