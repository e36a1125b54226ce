/*
 * Requests a password reset for a login name that is handed over from the login screen. On success
 * it shows any message from the service and closes the page. On failure it stays open, clears
 * IsBusy and shows an error that includes the service's message.
 */
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using Microsoft.Extensions.Logging;
using TorriRen.Core.Adapters;
using TorriRen.Core.Services.UserAuth;
using System.Windows.Input;
using System.Threading.Tasks;

namespace TorriRen.Core.ViewModels.UserAuth
{
	[Preserve(AllMembers =  true)]
	public class RestorePasswordViewModel : ViewModelBase<string>
	{
		readonly IUserAuthService _userAuthService;

		ICommand _restoreCommand;

		string _login;
		
		public ICommand RestoreCommand => _restoreCommand ?? (_restoreCommand = new ExtendedMvxAsyncCommand(RestoreAsync));

		public string Login
		{
			get => _login;
			set => SetProperty(ref _login, value);
		}

		public RestorePasswordViewModel(
			ILocaleAdapter localeAdapter,
			IDeviceInfoAdapter deviceInfoAdapter,
			IExtendedUserDialogs dialogs,
			IMvxNavigationService navigationService,
			IUserAuthService userAuthService,
			ILoggerFactory loggerFactory)
			: base(localeAdapter, deviceInfoAdapter, dialogs, navigationService, loggerFactory)
		{
			_userAuthService = userAuthService;
		}

		public override void Prepare(string parameter)
		{
			// Written to the field rather than the property, so no PropertyChanged is raised;
			// Prepare runs before the view binds.
			_login = parameter;
		}

		async Task RestoreAsync()
		{
			if (string.IsNullOrEmpty(Login))
			{
				ShowError(Resources["RestorePasswordPageErrorEmptyLogin"]);
				return;
			}

			// IsBusy stays true on success because the page then closes; only the failure path
			// resets it.
			IsBusy = true;
			var (success, message) = await _userAuthService.ResetPasswordAsync(Login);
			if (success)
			{
				if (!string.IsNullOrEmpty(message))
				{
					ShowMessage(message);
				}
				await CloseAsync();
			}
			else
			{
				IsBusy = false;
				// The resource string is a format pattern, and message fills its first
				// placeholder.
				ShowError(string.Format(Resources["RestorePasswordPageErrorFailed"], message));
			}
		}
	}
}
