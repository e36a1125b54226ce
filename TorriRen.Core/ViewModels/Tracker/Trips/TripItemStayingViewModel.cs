/*
 * A stop in a trip timeline, with the positions recorded there, a start time and a duration. It
 * extends TripItemViewModel so that the address of the first position can be looked up and shown
 * as Details.
 */
using MvvmCross;

using TorriRen.Core.Adapters;
using TorriRen.Core.Models;
using TorriRen.Core.Services.Tracker;

using System;
using System.Collections.Generic;

namespace TorriRen.Core.ViewModels.Tracker.Trips
{
    [Preserve(AllMembers = true)]
    public class TripItemStayingViewModel : TripItemViewModel
    {
        public TimeSpan Time { get; }

        public TimeSpan Duration { get; }

        public IReadOnlyList<GeoPosition> Positions { get; }

        public override TripItemType Type => TripItemType.Staying;


        public TripItemStayingViewModel(ITrackerInfoService trackerInfoService,
                                        ILocaleAdapter localeAdapter,
                                        IDeviceInfoAdapter deviceInfoAdapter,
                                        IReadOnlyList<GeoPosition> positions,
                                        TimeSpan time,
                                        TimeSpan duration) : base(trackerInfoService, localeAdapter, deviceInfoAdapter, positions[0])
        {
            Positions = positions;
            Time = time;
            Duration = duration;
        }
    }
}
