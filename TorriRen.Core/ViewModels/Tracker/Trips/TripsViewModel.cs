/*
 * Shows one tracker's trips for a single day, or its runtime entries if the tracker is not a
 * vehicle, together with a map target. Prepare stores the tracker and centres the map on its
 * position; PostInitialize then loads the day through UpdateDataAsync. That method runs again
 * after a date change, a refresh, or a changed setting in the trips settings screen. Selecting a
 * list item makes it the only selected one and moves the map according to the item's type.
 * SetMapData updates DesiredPosition and DesiredLine as a pair and raises one notification for
 * both.
 */
using MvvmCross;
using TorriRen.Core.Adapters;
using TorriRen.Core.Helpers;
using TorriRen.Core.Models;
using TorriRen.Core.Services.Tracker;
using TorriRen.Core.ViewModels.Map;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using Microsoft.Extensions.Logging;
using TorriRen.Core.Models.Base;

namespace TorriRen.Core.ViewModels.Tracker.Trips
{
    [Preserve(AllMembers = true)]
    public class TripsViewModel : ViewModelBase<TrackerListItemViewModel>
    {
        private readonly ITrackerInfoService _trackerInfoService;

        private ICommand _refreshCommand;
        private ICommand _moveDateCommand;
        private ICommand _showTripsSettingsCommand;

        /// <summary>
        /// Day being displayed, starting at today's date with no time part. MoveDateCommand changes
        /// it directly.
        /// </summary>
        public DateTime _currentDate;

        public ICommand _selectTripCommand;
        private IList<TripItemViewModelBase> _trips;
        private GeoPosition _desiredPosition;
        private IEnumerable<GeoPosition> _desiredLine;

        public TrackerListItemViewModel Tracker { get; private set; }
        public ISettingsAdapter SettingsAdapter { get; }

        public ICommand RefreshCommand => _refreshCommand ?? (_refreshCommand = new ExtendedMvxAsyncCommand(UpdateDataAsync));

        public ICommand MoveDateCommand => _moveDateCommand ?? (_moveDateCommand = new ExtendedMvxAsyncCommand<int>(async (arg) =>
        {
            // Shifts by whole days, e.g. -1 for the previous day. The field is set directly so the
            // CurrentDate setter does not start a second, unawaited load alongside the awaited one
            // below.
            _currentDate = _currentDate.AddDays(arg);

            await RaisePropertyChanged(nameof(CurrentDate));

            await UpdateDataAsync();
        }));

        public ICommand ShowTripsSettingsCommand => _showTripsSettingsCommand ?? (_showTripsSettingsCommand = new ExtendedMvxAsyncCommand(ShowTripsSettingsAsync));

        private async Task ShowTripsSettingsAsync()
        {
            // The settings screen returns a wrapped bool. True means settings changed, so the
            // minimum duration is re-announced and the day is reloaded with the new value.
            var result = (bool)await NavigationService.Navigate<TripsSettingsViewModel, ValueWrapper<bool>>();

            if (result)
            {
                await RaisePropertyChanged(nameof(MinDurationForTrip));

                await UpdateDataAsync();
            }
        }

        public DateTime CurrentDate
        {
            get => _currentDate;

            set
            {
                // Only a different date triggers a reload, which is started without awaiting
                // because a setter cannot await.
                if (_currentDate != value)
                {
                    SetProperty(ref _currentDate, value);
                    UpdateDataAsync().DiscardTask();
                }
            }
        }

        public ICommand SelectTripCommand => _selectTripCommand ?? (_selectTripCommand = new MvxCommand<TripItemViewModelBase>(OnTripItemRequested));

        private void OnTripItemRequested(TripItemViewModelBase vm)
        {
            if (Trips == null)
            {
                return;
            }

            // Deselects every other item and selects the requested one, leaving at most one item
            // selected. If vm is not in the list, every item ends up deselected.
            foreach (var trip in Trips)
            {
                if (trip != vm)
                {
                    if (trip.IsSelected)
                    {
                        trip.IsSelected = false;
                    }
                }
                else
                {
                    trip.IsSelected = true;
                }
            }

            // The first matching case wins. Runtime items centre on their centre position, driving
            // items also draw their route, summary items fall back to the tracker's own position,
            // and other TripItemViewModel items use their Position. Any other type leaves the map
            // unchanged.
            switch (vm)
            {
                case TripItemRuntimeViewModel tripVm:
                    {
                        SetMapData(tripVm.CenterPosition);
                        break;
                    }
                case TripItemDrivingViewModel tripVm:
                    {
                        SetMapData(tripVm.CenterPosition, tripVm.Positions);
                        break;
                    }
                case TripItemSummaryViewModel _:
                    {
                        SetMapData(Tracker.Position);
                        break;
                    }
                case TripItemViewModel tripVm:
                    {
                        SetMapData(tripVm.Position);
                        break;
                    }
            }
        }

        public IList<TripItemViewModelBase> Trips
        {
            get => _trips;
            private set => SetProperty(ref _trips, value);
        }

        public GeoPosition DesiredPosition
        {
            get => _desiredPosition;
            set => SetProperty(ref _desiredPosition, value);
        }

        public IEnumerable<GeoPosition> DesiredLine
        {
            get => _desiredLine;
            set => SetProperty(ref _desiredLine, value);
        }

        private TimeSpan MinDurationForTrip => SettingsAdapter.MinDurationForTrip;

        public TripsViewModel(
            ILocaleAdapter localeAdapter,
            IDeviceInfoAdapter deviceInfoAdapter,
            Adapters.IExtendedUserDialogs dialogs,
            IMvxNavigationService navigationService,
            ITrackerInfoService trackerInfoService,
            Adapters.ISettingsAdapter settingsAdapter,
            ILoggerFactory loggerFactory) : base(localeAdapter, deviceInfoAdapter, dialogs, navigationService, loggerFactory)
        {
            SettingsAdapter = settingsAdapter;
            _trackerInfoService = trackerInfoService;
            _currentDate = DateTime.Now.Date;
        }

        public override void Prepare(TrackerListItemViewModel parameter)
        {
            Tracker = parameter ?? throw new ArgumentNullException(nameof(parameter));

            SetMapData(Tracker.Position);
        }

        public override Task PostInitialize()
        {
            return UpdateDataAsync();
        }

        private async Task UpdateDataAsync()
        {
            IsBusy = true;

            // Vehicles load trips and other trackers load runtime entries. Both calls use the same
            // date and minimum duration and fill the same Trips list. A result that is neither ok
            // nor flagged as an error changes nothing.
            if (Tracker.IsVehicle)
            {
                var result = await _trackerInfoService.GetTripsInfoAsync(Tracker.TrackerId, CurrentDate, MinDurationForTrip);
                if (result.IsOk)
                {
                    Trips = result.Data;
                }
                else if (result.HasError)
                {
                    ShowError(string.Format(Resources["TripsPageErrorLoadingData"], result.Error));
                }
            }
            else
            {
                var result = await _trackerInfoService.GetRuntimeInfoAsync(Tracker.TrackerId, CurrentDate, MinDurationForTrip);
                if (result.IsOk)
                {
                    Trips = result.Data;
                }
                else if (result.HasError)
                {
                    ShowError(string.Format(Resources["TripsPageErrorLoadingData"], result.Error));
                }
            }

            IsBusy = false;

            // After loading, the map points at the last item's position, or at GeoPosition.Empty
            // when the list is null or empty. This also clears any route drawn for a selected
            // trip.
            SetMapData(Trips != null && Trips.Any() ? Trips.Last().Position : GeoPosition.Empty);
        }

        private void SetMapData(GeoPosition desiredPosition, IEnumerable<GeoPosition> desiredLine = null)
        {
            // Both fields hold their new values before either change is announced, so handlers
            // never read a new position with the old line. Omitting desiredLine clears the line.
            _desiredPosition = desiredPosition;
            _desiredLine = desiredLine;

            RaisePropertiesChanged(new[] { nameof(DesiredPosition), nameof(DesiredLine) });
        }
    }
}
