/*
 * Holds what the map page binds to: the tracker list, polygon overlays, the tracker passed in on
 * entry, and the positions or map views picked on child pages. RefreshAsync loads the data from
 * the tracker service once after initialization and again whenever RefreshCommand runs. The search
 * and map-view commands open child view models, await their results and copy them into
 * SelectedPosition or SelectedMapView, which the view watches. Tapping an info window opens the
 * details page for that tracker.
 */
using MvvmCross;
using TorriRen.Core.Adapters;
using TorriRen.Core.Helpers;
using TorriRen.Core.Models;
using TorriRen.Core.Services.Tracker;
using TorriRen.Core.ViewModels.Tracker;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using Microsoft.Extensions.Logging;
using TorriRen.Core.Models.Base;

namespace TorriRen.Core.ViewModels.Map
{
    /// <summary>
    /// Main map: trackers, polygons, selected tracker, and positions chosen by search or saved
    /// views.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class MapViewModel : ViewModelBase<TrackerListItemViewModel>
    {
        private readonly ITrackerService _trackerService;

        /// <summary>
        /// Each refresh replaces the whole list rather than editing it in place, so a bound view
        /// gets one change notification per load.
        /// </summary>
        private IList<TrackerListItemViewModel> _trackers;
        /// <summary>
        /// Within this class it is set only from a completed search.
        /// </summary>
        private GeoPosition _selectedPosition;
        /// <summary>
        /// Filled from the navigation parameter; no code in this class writes it again afterwards.
        /// </summary>
        private TrackerListItemViewModel _selectedTracker;
        private MapViewItemViewModel _selectedMapView;
        private IList<PolygonViewModel> _polygons;
        private ICommand _infoWindowTap;
        private ICommand _openSearchCommand;
        private ICommand _openMapViewsCommand;
        private ICommand _refreshCommand;

        public IList<TrackerListItemViewModel> Trackers
        {
            get => _trackers;
            set => SetProperty(ref _trackers, value);
        }

        public GeoPosition SelectedPosition
        {
            get => _selectedPosition;
            set => SetProperty(ref _selectedPosition, value);
        }

        public TrackerListItemViewModel SelectedTracker
        {
            get => _selectedTracker;
            set => SetProperty(ref _selectedTracker, value);
        }

        public MapViewItemViewModel SelectedMapView
        {
            get => _selectedMapView;
            set => SetProperty(ref _selectedMapView, value);
        }

        public IList<PolygonViewModel> Polygons
        {
            get => _polygons;
            set => SetProperty(ref _polygons, value);
        }

        /// <summary>
        /// The tapped tracker arrives as the command argument and is passed on unchanged as the
        /// parameter for the details page.
        /// </summary>
        public ICommand InfoWindowTap => _infoWindowTap ?? (_infoWindowTap = new ExtendedMvxAsyncCommand<TrackerListItemViewModel>(async (arg) => await InfoWindowSelectedAsync(arg)));

        public ICommand OpenSearchCommand => _openSearchCommand ?? (_openSearchCommand = new ExtendedMvxAsyncCommand(async () => await OpenSearchAsync()));

        public ICommand OpenMapViewsCommand => _openMapViewsCommand ?? (_openMapViewsCommand = new ExtendedMvxAsyncCommand(async () => await OpenMapViewsAsync()));

        /// <summary>
        /// Uses the same method as PostInitialize, so a manual refresh reloads both the trackers
        /// and the polygons.
        /// </summary>
        public ICommand RefreshCommand => _refreshCommand ?? (_refreshCommand = new ExtendedMvxAsyncCommand(RefreshAsync));

        public MapViewModel(
            ILocaleAdapter localeAdapter,
            IDeviceInfoAdapter deviceInfoAdapter,
            IExtendedUserDialogs dialogs,
            IMvxNavigationService navigationService,
            ITrackerService trackerService,
            ILoggerFactory loggerFactory) : base(localeAdapter, deviceInfoAdapter, dialogs, navigationService, loggerFactory)
        {
            _trackerService = trackerService;
        }

        public override Task PostInitialize()
        {
            // Returned rather than awaited here, so the caller's await covers the whole first
            // load.
            return RefreshAsync();
        }

        private async Task RefreshAsync()
        {
            IsBusy = true;
            // The two loads run one after the other, and the busy flag covers both.
            Trackers = await _trackerService.GetTrackerListAsync();
            Polygons = await _trackerService.GetPolygonViewModels();
            IsBusy = false;
        }

        public override void Prepare(TrackerListItemViewModel parameter)
        {
            // Set straight to the field because Prepare runs before the view binds, so no change
            // notification is needed.
            _selectedTracker = parameter;
        }

        private Task InfoWindowSelectedAsync(TrackerListItemViewModel tracker)
        {
            Log.LogDebug("Tracker {0} is selected", tracker.Id);

            // Returns the navigation task, so the command completes when the navigation does.
            return NavigationService.Navigate<TrackerInfoViewModel, TrackerListItemViewModel>(tracker);
        }

        private async Task OpenSearchAsync()
        {
            // The search result is converted to GeoPosition; GeoPosition.Empty means the search
            // was cancelled and leaves the map where it is.
            var result = (GeoPosition)await NavigationService.Navigate<MapSearchViewModel, ValueWrapper<GeoPosition>>();
            if (result == GeoPosition.Empty)
            {
                return;
            }

            // SetProperty raises no change when the new position equals the current one, so
            // searching the same place again does not move the map.
            SelectedPosition = result;
        }

        private async Task OpenMapViewsAsync()
        {
            // Assigned even when null, so a cancelled selection clears the previous map view.
            SelectedMapView = await NavigationService.Navigate<MapViewSelectorViewModel, MapViewItemViewModel>();
        }
    }
}
