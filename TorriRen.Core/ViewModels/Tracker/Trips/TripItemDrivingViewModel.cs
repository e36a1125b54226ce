/*
 * A driving leg in a trip timeline: the positions driven through, the start time, duration,
 * distance and speed, all fixed at construction. Position is the first point. CenterPosition asks
 * the location service once for a centre of all points and keeps it. There are no address details
 * to load.
 */
using MvvmCross;

using TorriRen.Core.Adapters;
using TorriRen.Core.Models;
using TorriRen.Core.Services.Location;

using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TorriRen.Core.ViewModels.Tracker.Trips
{
    [Preserve(AllMembers = true)]
    public class TripItemDrivingViewModel : TripItemViewModelBase
    {
        private readonly IGeoLocationService _geoLocationService;

        private GeoPosition _geoCenter;


        /// <summary>
        /// This needs at least one position; an empty list makes this read throw.
        /// </summary>
        public override GeoPosition Position => Positions[0];

        public TimeSpan Time { get; }

        public IReadOnlyList<GeoPosition> Positions { get; }

        public TimeSpan Duration { get; }

        public double Distance { get; }

        public double Speed { get; }

        public override TripItemType Type { get; } = TripItemType.Driving;


        public TripItemDrivingViewModel(IGeoLocationService geoLocationService,
                                        ILocaleAdapter localeAdapter,
                                        IDeviceInfoAdapter deviceInfoAdapter,
                                        IReadOnlyList<GeoPosition> positions,
                                        TimeSpan time,
                                        TimeSpan duration,
                                        double speed,
                                        double distance) : base(localeAdapter, deviceInfoAdapter)
        {
            // Only the service is null-checked; positions is stored as given.
            _geoLocationService = geoLocationService ?? throw new ArgumentNullException(nameof(geoLocationService));

            Positions = positions;
            Time = time;
            Duration = duration;
            Speed = speed;
            Distance = distance;
        }


        protected override Task LoadDetailsAsync()
        {
            return Task.CompletedTask;
        }

        public GeoPosition CenterPosition
        {
            get
            {
                // A stored centre that differs from GeoPosition.Empty is returned as is. Otherwise
                // the service computes one from Positions and it is stored, so a computed centre
                // that equals Empty is asked for again on every read.
                if (_geoCenter != GeoPosition.Empty)
                {
                    return _geoCenter;
                }

                return _geoCenter = _geoLocationService.GetCentralPosition(Positions);
            }
        }
    }
}
