/*
 * A timeline entry at a single position whose Details text is an address fetched lazily from
 * ITrackerInfoService. Details shows "..." until LoadDetailsAsync resolves an address, then raises
 * a change so bindings pick up the text. Driving entries show no details at all. Subclasses such
 * as the staying entry supply the position and may override Type.
 */
using MvvmCross;

using TorriRen.Core.Adapters;
using TorriRen.Core.Models;
using TorriRen.Core.Services.Tracker;

using System.Threading.Tasks;

namespace TorriRen.Core.ViewModels.Tracker.Trips
{
    [Preserve(AllMembers = true)]
    public class TripItemViewModel : TripItemViewModelBase
    {
        private readonly ITrackerInfoService _trackerInfoService;
        private readonly GeoPosition _position;

        private bool _detailsRequested;
        private string _detailsAddress;


        public override GeoPosition Position => _position;

        public string Details
        {
            get
            {
                if (Type == TripItemType.Driving)
                {
                    return null;
                }

                // The placeholder shows both before any request and while a request is still
                // waiting for its address.
                return _detailsRequested ? (_detailsAddress ?? "...") : "...";
            }
        }
        

        public override TripItemType Type { get; } = TripItemType.Staying;


        public TripItemViewModel(ITrackerInfoService trackerInfoService,
                                    ILocaleAdapter localeAdapter,
                                    IDeviceInfoAdapter deviceInfoAdapter,
                                    GeoPosition position) : base(localeAdapter, deviceInfoAdapter)
        {
            _trackerInfoService = trackerInfoService ?? throw new System.ArgumentNullException(nameof(trackerInfoService));
            _position = position;
        }


        protected override async Task LoadDetailsAsync()
        {
            if (Type == TripItemType.Driving)
            {
                return;
            }

            if (_detailsRequested || _detailsAddress != null)
            {
                return;
            }

            // The flag is set before the await, so a second call during the lookup returns early
            // instead of starting another lookup.
            _detailsRequested = true;
            _detailsAddress = await _trackerInfoService.ResolveAddressAsync(Position);
            // When no address comes back, the flag is cleared so a later call tries again, and
            // Details keeps showing the placeholder.
            if (_detailsAddress == null)
            {
                _detailsRequested = false;
                return;
            }

            await RaisePropertyChanged(() => Details);
        }
    }
}
