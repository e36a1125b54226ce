/*
 * The tracker list screen. On start it initialises the tracker service, loads the full list and
 * shows the subset that matches the search text. _fullTrackersList keeps everything fetched, while
 * Trackers holds what the view shows; DoFilterAsync recomputes it whenever the list or the Filter
 * text changes. RefreshCommand forces a service reload, and returning from the filter screen with
 * true reloads without forcing. Row commands navigate to the map or to the tracker info screen,
 * with the tapped row as the parameter.
 */
using Microsoft.Extensions.Logging;
using MvvmCross;
using MvvmCross.Navigation;

using TorriRen.Core.Adapters;
using TorriRen.Core.Helpers;
using TorriRen.Core.Models.Base;
using TorriRen.Core.Services.Tracker;
using TorriRen.Core.ViewModels.Map;

using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace TorriRen.Core.ViewModels.Tracker
{
    [Preserve(AllMembers = true)]
    public class TrackerListViewModel : ViewModelBase
    {
        private readonly ITrackerService _trackerService;

        private string _filter;
        /// <summary>
        /// This holds everything the service returned on the last successful refresh. It stays null
        /// until then and is never filtered in place.
        /// </summary>
        private IList<TrackerListItemViewModel> _fullTrackersList;
        private IList<TrackerListItemViewModel> _trackers;

        private ICommand _selectItemCommand;
        private ICommand _openDetailsCommand;
        private ICommand _refreshCommand;
        private ICommand _openFilterCommand;


        public string Filter
        {
            get => _filter;
            set
            {
                // Setting the same text again returns early, so no filter run starts.
                if (_filter == value)
                {
                    return;
                }

                this.SetProperty(ref _filter, value);
                // Fire-and-forget, so a quick run of keystrokes can start several overlapping
                // filter runs. Only a run for the current text sets Trackers.
                DoFilterAsync().DiscardTask();
            }
        }

        public IList<TrackerListItemViewModel> Trackers
        {
            get => _trackers;
            set => this.SetProperty(ref _trackers, value);
        }


        /// <summary>
        /// Each command is created on first read and cached in its field, so bindings always get
        /// the same instance.
        /// </summary>
        public ICommand SelectItemCommand
            => _selectItemCommand ??= new ExtendedMvxAsyncCommand<TrackerListItemViewModel>(async arg =>
                                                                                            {
                                                                                                await OnItemSelectedAsync(arg);
                                                                                            });

        public ICommand OpenDetailsCommand
            => _openDetailsCommand ??= new ExtendedMvxAsyncCommand<TrackerListItemViewModel>(async arg =>
                                                                                                 {
                                                                                                     await OnDetailsRequestedAsync(
                                                                                                         arg);
                                                                                                 });

        public ICommand RefreshCommand => _refreshCommand ??= new ExtendedMvxAsyncCommand(async () =>
                                                                                              {
                                                                                                  await OnRefreshAsync(true);
                                                                                              });

        public ICommand OpenFilterCommand => _openFilterCommand ??= new ExtendedMvxAsyncCommand(async () =>
                                                                                                    {
                                                                                                        await OpenFilterAsync();
                                                                                                    });


        public TrackerListViewModel(ILocaleAdapter localeAdapter,
                                    IDeviceInfoAdapter deviceInfoAdapter,
                                    IExtendedUserDialogs dialogs,
                                    ITrackerService trackerService,
                                    IMvxNavigationService navigationService,
                                    ILoggerFactory loggerFactory) : base(localeAdapter,
                                                                         deviceInfoAdapter,
                                                                         dialogs,
                                                                         navigationService,
                                                                         loggerFactory)
        {
            _trackerService = trackerService;
        }


        /// <summary>
        /// The initial load does not force the service to reload.
        /// </summary>
        public override Task PostInitialize()
        {
            return OnRefreshAsync(false);
        }

        private async Task OnRefreshAsync(bool forceRefresh = false)
        {
            IsBusy = true;

            // On an error, the stored list and Trackers are left as they were and only the message
            // is shown.
            var result = await _trackerService.InitAsync(forceRefresh);
            if (result.HasError)
            {
                // The resource string is a format string that takes the error text as its first
                // argument.
                ShowError(string.Format(Resources["TrackerListPageErrorSync"], result.Error));
                IsBusy = false;
                return;
            }

            // The new list is filtered with the current text before busy is cleared, so a
            // non-empty search is applied before the list is shown.
            _fullTrackersList = await _trackerService.GetTrackerListAsync();
            await DoFilterAsync();

            IsBusy = false;
        }

        private async Task DoFilterAsync()
        {
            // The text is captured once, and both the background match and the later comparison
            // use this copy.
            var filter = Filter;
            // With no list yet or an empty search, Trackers becomes the full list itself, possibly
            // null, not a copy.
            if (_fullTrackersList == null || string.IsNullOrEmpty(filter))
            {
                Trackers = _fullTrackersList;
                return;
            }

            // The matching runs off the UI thread; only the assignment of the result comes back to
            // this context, and only while the filter text is still the one matched.
            var trackers = await Task.Run(() => _fullTrackersList.Where(t => t.Apply(filter)).ToList());
            if (filter == Filter)
            {
                Trackers = trackers;
            }
        }

        private async Task OnItemSelectedAsync(TrackerListItemViewModel item)
        {
            Log.LogDebug($"OnItemSelectedAsync: {item}");
            // Selecting a row opens the map screen with that row as its parameter.
            await NavigationService.Navigate<MapViewModel, TrackerListItemViewModel>(item);
        }

        private async Task OnDetailsRequestedAsync(TrackerListItemViewModel item)
        {
            Log.LogDebug($"OnDetailsRequestedAsync: {item}");
            await NavigationService.Navigate<TrackerInfoViewModel, TrackerListItemViewModel>(item);
        }

        private async Task OpenFilterAsync()
        {
            // While the service reports that it is not initialized, this command does nothing.
            if (!_trackerService.IsInitialized)
            {
                return;
            }

            var result = await NavigationService.Navigate<TrackerFilterViewModel, ValueWrapper<bool>>();
            // The filter screen closes with true only after applying, so Cancel leads to no
            // reload.
            if ((bool)result)
            {
                // This reloads without forcing the service, and DoFilterAsync then reapplies the
                // current search text.
                await OnRefreshAsync(false);
            }
        }
    }
}
