/*
 * Backs a searchable picker of map views. PostInitialize loads the full list once from the tracker
 * service, and each change to Filter reruns DoFilterAsync, which publishes either the whole list
 * or the matching subset through Views. _fullListViews keeps the unfiltered source, so each pass
 * starts from all entries rather than from the previous result. Cancel closes through CloseAsync,
 * and item selection passes the chosen item to CloseAsync.
 */
using MvvmCross;
using TorriRen.Core.Adapters;
using TorriRen.Core.Helpers;
using TorriRen.Core.Services.Tracker;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using Microsoft.Extensions.Logging;
using System.Windows.Input;

namespace TorriRen.Core.ViewModels.Map
{
    [Preserve(AllMembers = true)]
    public class MapViewSelectorViewModel : ViewModelResultBase<MapViewItemViewModel>
    {
        private readonly ITrackerService _trackerService;

        private string _filter;
        private ICommand _cancelCommand;
        private ICommand _selectItemCommand;
        private IReadOnlyList<MapViewItemViewModel> _fullListViews;
        private IReadOnlyList<MapViewItemViewModel> _views;

        public string Filter
        {
            get => _filter;
            set
            {
                // Unchanged text returns early, so no redundant filter pass is started.
                if (_filter == value)
                {
                    return;
                }

                SetProperty(ref _filter, value);

                // Started without awaiting because a property setter cannot await.
                DoFilterAsync().DiscardTask();
            }
        }

        public ICommand CancelCommand => _cancelCommand ?? (_cancelCommand = new ExtendedMvxAsyncCommand(CloseAsync));

        public ICommand SelectItemCommand => _selectItemCommand ?? (_selectItemCommand = new ExtendedMvxAsyncCommand<MapViewItemViewModel>(CloseAsync));

        public IReadOnlyList<MapViewItemViewModel> Views
        {
            get
            {
                return _views;
            }

            set => SetProperty(ref _views, value);
        }

        public MapViewSelectorViewModel(
            ILocaleAdapter localeAdapter,
            IDeviceInfoAdapter deviceInfoAdapter,
            IExtendedUserDialogs dialogs,
            IMvxNavigationService navigationService,
            ITrackerService trackerService,
            ILoggerFactory loggerFactory) : base(localeAdapter, deviceInfoAdapter, dialogs, navigationService, loggerFactory)
        {
            _trackerService = trackerService;
        }

        public override async Task PostInitialize()
        {
            IsBusy = true;
            // Until this completes _fullListViews is null, so a filter typed earlier leaves Views
            // null.
            _fullListViews = await _trackerService.GetMapViewsAsync();
            IsBusy = false;

            // Applies whatever filter text was entered while the list was loading.
            await DoFilterAsync();
        }

        private async Task DoFilterAsync()
        {
            var filter = Filter;

            // A null or empty filter shows the complete list. With no list loaded yet, Views
            // becomes null.
            if (_fullListViews == null || string.IsNullOrEmpty(filter))
            {
                Views = _fullListViews;
                return;
            }

            // Filtering runs on a worker thread. A pass whose filter text has since changed drops
            // its result, so an earlier, slower pass cannot overwrite the newer one.
            var views = await Task.Run(() => _fullListViews.Where(t => t.Apply(filter)).ToList());
            if (filter == Filter)
            {
                Views = views;
            }
        }
    }
}
