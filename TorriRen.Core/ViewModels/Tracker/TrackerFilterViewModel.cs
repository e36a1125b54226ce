/*
 * A modal screen that lists tracker filter rows and returns a bool to its caller: true after the
 * edited list has been handed to the tracker service, false on cancel. PostInitialize fetches the
 * rows from the service into Filters. SelectItemCommand toggles a single row or, for a header, a
 * whole section. ApplyCommand passes the same row objects, with their edited IsEnabled values,
 * back to the service before closing.
 */
using Microsoft.Extensions.Logging;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;

using TorriRen.Core.Adapters;
using TorriRen.Core.Models.Base;
using TorriRen.Core.Services.Tracker;

using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace TorriRen.Core.ViewModels.Tracker
{
    [Preserve(AllMembers = true)]
    public class TrackerFilterViewModel : ViewModelResultBase<ValueWrapper<bool>>
    {
        private readonly ITrackerService _trackerService;
        private IList<TrackerFilterItemViewModelBase> _filters;


        public ICommand CancelCommand { get; }

        public ICommand ApplyCommand { get; }

        public IList<TrackerFilterItemViewModelBase> Filters
        {
            get => _filters;
            set => this.SetProperty(ref _filters, value);
        }

        public ICommand SelectItemCommand { get; }


        public TrackerFilterViewModel(ILocaleAdapter localeAdapter,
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
            CancelCommand = new ExtendedMvxAsyncCommand(async () => await CloseAsync(new ValueWrapper<bool>(false)));
            ApplyCommand = new ExtendedMvxAsyncCommand(async () =>
                                                       {
                                                           // IsBusy is not reset on this path, because the
                                                           // screen closes right after the service returns.
                                                           IsBusy = true;
                                                           await _trackerService.ApplyFilterAsync(Filters);
                                                           await CloseAsync(new ValueWrapper<bool>(true));
                                                       });
            SelectItemCommand = new MvxCommand<TrackerFilterItemViewModelBase>(HandleItemSelected);
        }


        public override async Task PostInitialize()
        {
            IsBusy = true;
            // The whole list is replaced in one assignment, so bindings see a single Filters
            // change.
            Filters = await _trackerService.GetFilterListAsync();
            IsBusy = false;
        }

        private void HandleItemSelected(TrackerFilterItemViewModelBase item)
        {
            // The order of these checks matters. The group header is also a
            // TrackerFilterHeaderItemViewModel, so testing the plain header first would send group
            // headers to the tracker-row branch.
            if (item is TrackerFilterGroupHeaderItemViewModel)
            {
                var groupItems = Filters.OfType<TrackerFilterGroupListViewModel>();
                // allEnabled is true when no group row is off, including when there are no group
                // rows. The loop then turns all rows off; otherwise it turns them all on. Example:
                // three rows with two on give allEnabled false, so all three become on, and a
                // second tap turns all three off.
                var allEnabled = !groupItems.Any(i => !i.IsEnabled);

                foreach (var i in groupItems)
                {
                    i.IsEnabled = !allEnabled;
                }
            }
            else if (item is TrackerFilterHeaderItemViewModel)
            {
                // Only TrackerFilterListViewModel rows are touched here. Group rows are a separate
                // type and keep their state.
                var filterItems = Filters.OfType<TrackerFilterListViewModel>();
                var allEnabled = !filterItems.Any(i => !i.IsEnabled);

                foreach (var i in filterItems)
                {
                    i.IsEnabled = !allEnabled;
                }
            }
            else if (item is TrackerFilterGroupListViewModel filterGroupItem)
            {
                filterGroupItem.IsEnabled = !filterGroupItem.IsEnabled;
            }
            else if (item is TrackerFilterListViewModel filterItem)
            {
                filterItem.IsEnabled = !filterItem.IsEnabled;
            }
        }
    }
}
