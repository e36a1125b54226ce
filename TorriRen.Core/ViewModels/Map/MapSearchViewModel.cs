/*
 * Takes an address from the user, geocodes it through the location service and closes the page
 * with the resulting position wrapped in a ValueWrapper. Address is the state both commands share,
 * and SearchAsync is the only path that calls the service. IsBusy is raised for the length of that
 * call. Cancel closes through the base CloseAsync without passing any position.
 */
using MvvmCross;
using TorriRen.Core.Adapters;
using TorriRen.Core.Models;
using TorriRen.Core.Services.API;
using System.Threading.Tasks;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using Microsoft.Extensions.Logging;
using System.Windows.Input;
using TorriRen.Core.Models.Base;

namespace TorriRen.Core.ViewModels.Map
{
    /// <summary>
    /// Address search that closes with the geocoded position, or with no result when cancelled.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class MapSearchViewModel : ViewModelResultBase<ValueWrapper<GeoPosition>>
    {
        private readonly ILocationApiService _locationService;

        private string _address;
        private ICommand _searchCommand;
        private ICommand _cancelCommand;

        public string Address
        {
            get => _address;
            set => SetProperty(ref _address, value);
        }

        /// <summary>
        /// Created on first read and then reused, so the view always binds to the same command
        /// instance.
        /// </summary>
        public ICommand SearchCommand => _searchCommand ?? (_searchCommand = new ExtendedMvxAsyncCommand(SearchAsync));

        /// <summary>
        /// Unlike the search path, this closes without handing back a wrapped position.
        /// </summary>
        public ICommand CancelCommand => _cancelCommand ?? (_cancelCommand = new ExtendedMvxAsyncCommand(CloseAsync));

        public MapSearchViewModel(
            ILocaleAdapter localeAdapter,
            IDeviceInfoAdapter deviceInfoAdapter,
            IExtendedUserDialogs dialogs,
            IMvxNavigationService navigationService,
            ILocationApiService locationService,
            ILoggerFactory loggerFactory) : base(localeAdapter, deviceInfoAdapter, dialogs, navigationService, loggerFactory)
        {
            _locationService = locationService;
        }

        private async Task SearchAsync()
        {
            // Empty input is rejected locally, so the geocoding service is never called with it.
            if (string.IsNullOrEmpty(Address))
            {
                ShowError("Address cannot be empty");
                return;
            }

            IsBusy = true;

            // The result carries either Data or Error, and HasError is checked before Data is
            // read.
            var result = await _locationService.GeocodeAsync(Address);
            if (result.HasError)
            {
                // Busy is cleared only on the error path, because success closes the page.
                IsBusy = false;
                ShowError(string.Format(Resources["MapSearchPagerErrorIs"], result.Error));
                return;
            }

            // The position is wrapped because the page's result type is ValueWrapper<GeoPosition>;
            // closing hands it back to the page that opened this one and is awaiting it.
            await CloseAsync(new ValueWrapper<GeoPosition>(result.Data));
        }
    }
}
