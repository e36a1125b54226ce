/*
 * Drives the login screen. On first show it pre-fills credentials, either from settings or, until
 * a DevExpress upgrade has been recorded, from the upgrade adapter, in which case it also logs in
 * at once. Login runs through IUserAuthService and supplies a domain-picker callback. That
 * callback prefers the restored DevExpress domain and otherwise asks the user with an action
 * sheet. Success records the upgrade and opens MainViewModel. The CredentialsValidationResult
 * passed to Prepare is shown as an alert on the next ViewAppeared and then cleared.
 */
using MvvmCross;
using MvvmCross.Commands;
using Microsoft.Extensions.Logging;
using TorriRen.Core.Adapters;
using TorriRen.Core.Models;
using TorriRen.Core.Services.UserAuth;
using TorriRen.Core.ViewModels.Main;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace TorriRen.Core.ViewModels.UserAuth
{
	[Preserve(AllMembers = true)]
	public class LoginViewModel : ViewModelBase<CredentialsValidationResult>
	{
		readonly IUserAuthService _userAuthService;
		readonly ISettingsAdapter _settingsAdapter;
		readonly IDevExpressUpgradeAdapter _upgradeAdapter;

		/// <summary>
		/// Reason this screen was opened; reset to Unknown after the first ViewAppeared so the
		/// alert is not repeated.
		/// </summary>
		CredentialsValidationResult _reason;

		ICommand _logInCommand;
		ICommand _forgotCommand;

		string _login;
		string _password;
		bool _shouldSaveLogin;

		public ICommand LogInCommand => _logInCommand ?? (_logInCommand = new ExtendedMvxAsyncCommand(LogInAsync));

		/// <summary>
		/// Unlike LogInCommand, this is a plain MvxCommand whose async lambda is not awaited by the
		/// command.
		/// </summary>
		public ICommand ForgotCommand => _forgotCommand ?? (_forgotCommand = new MvxCommand(
			async () => await RestorePasswordAsync()));

		public string Login
		{
			get => _login;
			set
			{
				SetProperty(ref _login, value);
				// IsLoginEnabled depends on Login, Password and IsBusy, so each of their setters
				// raises it.
				RaisePropertyChanged(() => IsLoginEnabled);
			}
		}

		public string Password
		{
			get => _password;
			set
			{
				SetProperty(ref _password, value);
				RaisePropertyChanged(() => IsLoginEnabled);
			}
		}

		public bool ShouldSaveLogin
		{
			get => _shouldSaveLogin;
			set => SetProperty(ref _shouldSaveLogin, value);
		}

		/// <summary>
		/// Domain restored from DevExpress data. It is used only by Handle_PickDomain and cleared
		/// after each login attempt.
		/// </summary>
		string DevExpressDomain { get; set; }

		public override bool IsBusy
		{
			get => base.IsBusy;
			set
			{
				base.IsBusy = value;
				RaisePropertyChanged(() => IsLoginEnabled);
			}
		}

		public bool IsLoginEnabled => !IsBusy && !string.IsNullOrEmpty(Login) && !string.IsNullOrEmpty(Password);

		public LoginViewModel(
			ILocaleAdapter localeAdapter,
			IDeviceInfoAdapter deviceInfoAdapter,
			IUserAuthService userAuthService,
			ISettingsAdapter settingsAdapter,
			IDevExpressUpgradeAdapter upgradeAdapter,
			IExtendedUserDialogs dialogs,
			MvvmCross.Navigation.IMvxNavigationService navigationService,
			ILoggerFactory loggerFactory)
			: base(localeAdapter, deviceInfoAdapter, dialogs, navigationService, loggerFactory)
		{
			_userAuthService = userAuthService;
			_settingsAdapter = settingsAdapter;
			_upgradeAdapter = upgradeAdapter;

			// Set on the field directly in the constructor, so no change notification is raised
			// before binding.
			_shouldSaveLogin = true;
		}

		public override void Prepare(CredentialsValidationResult parameter)
		{
			_reason = parameter;
		}

		public override async Task PostInitialize()
		{
			// Once UpgradedFromDevExpress is true, the upgrade adapter is no longer consulted.
			if (_settingsAdapter.UpgradedFromDevExpress)
			{
				InitializeSavedState();
			}
			else
			{
				var data = await _upgradeAdapter.GetAuthDataAsync();
				if (data != null)
				{
					Log.LogInformation("Restored DevExpress login information");
					Login = data.Username;
					Password = data.Password;
					ShouldSaveLogin = data.SaveLoginInfo;
					DevExpressDomain = data.Domain;
					// Execute returns once LogInAsync first awaits, so base.PostInitialize below
					// can run while the login is still in progress.
					LogInCommand.Execute(null);
				}
				else
				{
					InitializeSavedState();
				}
			}

			await base.PostInitialize();
		}

		public override void ViewAppeared()
		{
			base.ViewAppeared();

			switch (_reason)
			{
				case CredentialsValidationResult.InvalidUsernamePassword:
					// AlertAsync is not awaited; the view keeps appearing while the dialog is
					// open.
					Dialogs.AlertAsync(new Acr.UserDialogs.AlertConfig() { Title = Resources["LoginPageDialogInvalidCredentialsTitle"], Message = Resources["LoginPageDialogInvalidCredentialsMessage"], OkText = Resources["LoginPageDialogInvalidCredentialsButton"] });
					break;

				case CredentialsValidationResult.InvalidLicense:
					Dialogs.AlertAsync(new Acr.UserDialogs.AlertConfig() { Title = Resources["LoginPageDialogInvalidLicenseTitle"], Message = Resources["LoginPageDialogInvalidLicenseMessage"], OkText = Resources["LoginPageDialogInvalidLicenseButton"] });
					break;
			}

			_reason = CredentialsValidationResult.Unknown;
		}

		void InitializeSavedState()
		{
			Login = _settingsAdapter.Login;
			Password = _settingsAdapter.Password;
			ShouldSaveLogin = _settingsAdapter.UsePermanentSettings;
		}

		async Task LogInAsync()
		{
			if (string.IsNullOrEmpty(Login))
			{
				ShowError(Resources["LoginPageErrorEmptyLogin"]);
				return;
			}
			if (string.IsNullOrEmpty(Password))
			{
				ShowError(Resources["LoginPageErrorEmptyPassword"]);
				return;
			}

			IsBusy = true;

			var result = await _userAuthService.LogInAsync(Login, Password, ShouldSaveLogin, Handle_PickDomain);

			// Cleared whatever the result, so a retry after a failure asks the user to pick a
			// domain instead of reusing the restored one.
			DevExpressDomain = null;
			if (result.Success)
			{
				// Marked only on success, so a failed restored login tries the upgrade adapter
				// again on the next start.
				_settingsAdapter.UpgradedFromDevExpress = true;
				await NavigateAsync<MainViewModel>();
			}
			else if (!string.IsNullOrEmpty(result.ErrorMessage))
			{
				ShowError(string.Format(Resources["LoginPageErrorCannotLogIn"], result.ErrorMessage));
			}

			IsBusy = false;
		}

		public async Task<string> Handle_PickDomain(IEnumerable<string> items)
		{
			// For example, with a restored domain "A" and items ["A","B"], "A" is returned without
			// a dialog. If "A" is not among the items, the action sheet is shown.
			if (!string.IsNullOrEmpty(DevExpressDomain) && items.Contains(DevExpressDomain))
			{
				return DevExpressDomain;
			}

			// ActionSheetAsync has a cancel button, and its result is returned to the auth service
			// unchanged.
			return await Dialogs.ActionSheetAsync(Resources["LoginPageTitlePickDomain"], Resources["LoginPageButtonCancel"], null, null, items.ToArray());
		}

		Task RestorePasswordAsync()
		{
			// Blocks opening the restore page while a login is running.
			if (IsBusy)
			{
				return Task.CompletedTask;
			}

			// Passes the current Login text so the restore page starts pre-filled.
			return NavigationService.Navigate<RestorePasswordViewModel, string>(Login);
		}

		[Preserve(AllMembers = true)]
		public class InData
		{
			public CredentialsValidationResult Reason { get; }

			public InData(CredentialsValidationResult reason)
			{
				Reason = reason;
			}
		}
	}
}
