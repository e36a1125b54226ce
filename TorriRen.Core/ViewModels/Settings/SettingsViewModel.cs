/*
 * Drives the settings screen: it shows the current domain from the settings adapter and the app
 * version, lets the user switch domain, and logs out. Switching hands the choice to the user-auth
 * service, together with a callback that presents the offered domains as an action sheet. Only
 * when a domain comes back is tracker data torn down and reinitialised before the new domain is
 * shown. Logging out clears tracker and auth state together, then navigates to the login screen.
 */
using MvvmCross;
using TorriRen.Core.Adapters;
using TorriRen.Core.Helpers;
using TorriRen.Core.Models.API;
using TorriRen.Core.Services.Tracker;
using TorriRen.Core.Services.UserAuth;
using TorriRen.Core.ViewModels.Map;
using System;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using Microsoft.Extensions.Logging;
using System.Windows.Input;
using TorriRen.Core.ViewModels.UserAuth;

namespace TorriRen.Core.ViewModels.Settings
{
    [Preserve(AllMembers = true)]
    public class SettingsViewModel : ViewModelBase
    {
        private readonly ITrackerService _trackerService;
        private readonly IUserAuthService _userAuthService;
        private readonly ISettingsAdapter _settingsAdapter;

        private string _selectedDomain;
        private ICommand _selectDomainCommand;
        private ICommand _logOutCommand;

        public string SelectedDomain
        {
            get => _selectedDomain;
            set => SetProperty(ref _selectedDomain, value);
        }

        public ICommand SelectDomainCommand => _selectDomainCommand ?? (_selectDomainCommand = new ExtendedMvxAsyncCommand(SelectDomainAsync));

        public ICommand LogOutCommand => _logOutCommand ?? (_logOutCommand = new ExtendedMvxAsyncCommand(LogOutAsync));

        public string AppVersion { get; }

        public SettingsViewModel(
            ILocaleAdapter localeAdapter,
            IDeviceInfoAdapter deviceInfoAdapter,
            IAppInfoAdapter appInfoAdapter,
            ISettingsAdapter settingsAdapter,
            IUserAuthService userAuthService,
            ITrackerService trackerService,
            IExtendedUserDialogs dialogs,
            IMvxNavigationService navigationService,
            ILoggerFactory loggerFactory) : base(localeAdapter, deviceInfoAdapter, dialogs, navigationService, loggerFactory)
        {
            _userAuthService = userAuthService;
            _settingsAdapter = settingsAdapter;
            _trackerService = trackerService;

            // Written to the field rather than the property, so construction raises no change
            // notification.
            _selectedDomain = settingsAdapter.SeldenorDomain;
            AppVersion = appInfoAdapter.AppVersion;
        }

        private async Task SelectDomainAsync()
        {
            IsBusy = true;

            // The callback returns the picked domain, or null in two cases: the sheet yields no
            // string, or the user tapped cancel, whose caption comes back as an ordinary result
            // string and is compared against the same resource.
            var result = await _userAuthService.UpdateDomainAsync(async domains => await Dialogs.ActionSheetAsync(Resources["SettingsPageTitlePickDomain"], Resources["SettingsPageButtonCancel"], null, null, domains.ToArray())
                  is string selectedDomain && selectedDomain != Resources["SettingsPageButtonCancel"]
                    ? selectedDomain
                    : null);

            // A non-empty SelectedDomain counts as success; otherwise a non-empty ErrorMessage is
            // shown, and if both are empty nothing is reported.
            if (!string.IsNullOrEmpty(result.SelectedDomain))
            {
                // The old tracker state is cleared before InitAsync(true) rebuilds it. The
                // displayed domain changes only after both calls have finished.
                await _trackerService.CleanUpAsync();
                await _trackerService.InitAsync(true);

                SelectedDomain = result.SelectedDomain;
            }
            else if (!string.IsNullOrEmpty(result.ErrorMessage))
            {
                ShowError(string.Format(Resources["SettingsPageErrorCannotUpdateDomain"], result.ErrorMessage));
            }

            IsBusy = false;
        }

        private async Task LogOutAsync()
        {
            Log.LogDebug("Logging out...");

            Dialogs.ShowLoading(Resources["SettingsPageDialogLoggingOut"]);

            // Both clean-ups run concurrently, and the loading dialog is hidden only after both
            // complete.
            await Task.Run(() => Task.WhenAll(_trackerService.CleanUpAsync(), _userAuthService.LogOutAsync()));

            Dialogs.HideLoading();

            await this.NavigateAsync<LoginViewModel>();
        }
    }
}
