/*
 * A runtime entry in a trip timeline: the positions covered, a start time, the runtime and battery
 * power, all fixed at construction. Position is the first point. CenterPosition is computed by the
 * location service when first read and then kept. There are no details to load.
 */
using TorriRen.Core.Adapters;
using TorriRen.Core.Models;
using TorriRen.Core.Services.Location;

using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TorriRen.Core.ViewModels.Tracker.Trips
{
    public class TripItemRuntimeViewModel : TripItemViewModelBase
    {
        private readonly IGeoLocationService _geoLocationService;

        private GeoPosition _geoCenter;


        public TimeSpan Runtime { get; }

        public double BatteryPower { get; }

        /// <summary>
        /// This needs a non-empty positions list, which the constructor does not check.
        /// </summary>
        public override GeoPosition Position => Positions[0];

        public IReadOnlyList<GeoPosition> Positions { get; }

        public TimeSpan Time { get; }

        public override TripItemType Type { get; } = TripItemType.Runtime;


        public TripItemRuntimeViewModel(IGeoLocationService geoLocationService,
                                        ILocaleAdapter localeAdapter,
                                        IDeviceInfoAdapter deviceInfoAdapter,
                                        IReadOnlyList<GeoPosition> positions,
                                        TimeSpan time,
                                        TimeSpan runtime,
                                        double batteryPower) : base(localeAdapter, deviceInfoAdapter)
        {
            _geoLocationService = geoLocationService ?? throw new ArgumentNullException(nameof(geoLocationService));

            Positions = positions;
            Time = time;
            Runtime = runtime;
            BatteryPower = batteryPower;
        }

        public GeoPosition CenterPosition
        {
            get
            {
                // The stored centre is reused unless it equals GeoPosition.Empty. A computed
                // centre that equals Empty is therefore asked for again on each read.
                if (_geoCenter != GeoPosition.Empty)
                {
                    return _geoCenter;
                }

                return _geoCenter = _geoLocationService.GetCentralPosition(Positions);
            }
        }

        protected override Task LoadDetailsAsync()
        {
            return Task.CompletedTask;
        }
    }


}
