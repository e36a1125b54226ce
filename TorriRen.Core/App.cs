/*
 * Registers the app's services as lazily built singletons in the MvvmCross container, then chooses
 * the first screen from the auth service's signed-in state. A signed-in user has their id and full
 * name attached to exception reports and starts on MainViewModel. Otherwise that user info is
 * cleared and the app starts on LoginViewModel. The three private properties resolve from the
 * container on every read, so the registrations must run before the branch that reads them.
 */
using MvvmCross;
using MvvmCross.IoC;
using MvvmCross.ViewModels;
using TorriRen.Core.Adapters;
using TorriRen.Core.Helpers;
using TorriRen.Core.Services.API;
using TorriRen.Core.Services.Location;
using TorriRen.Core.Services.Tracker;
using TorriRen.Core.Services.UserAuth;
using TorriRen.Core.ViewModels.Main;
using TorriRen.Core.ViewModels.UserAuth;
using Xamarin.Essentials;
using Xamarin.Essentials.Implementation;
using Xamarin.Essentials.Interfaces;

namespace TorriRen.Core
{
	[Preserve (AllMembers = true)]
	public class App : MvxApplication
	{
		/// <summary>
		/// Each read goes back to the container; for a lazy singleton this builds the instance on
		/// first use and returns that same instance afterwards.
		/// </summary>
		IExceptionReporterAdapter ExceptionReporterAdapter => Mvx.IoCProvider.Resolve<IExceptionReporterAdapter>();
		IUserAuthService UserAuthService => Mvx.IoCProvider.Resolve<IUserAuthService>();
		ISettingsAdapter SettingsAdapter => Mvx.IoCProvider.Resolve<ISettingsAdapter>();

		public override void Initialize()
		{
			Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IPreferences>(() => new PreferencesImplementation());
			Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IInMemoryPreferences>(() => new InMemoryPreferencesImplementation());
			Mvx.IoCProvider.LazyConstructAndRegisterSingleton<ISettingsAdapter, SettingsAdapter>();

			Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IDeviceInfo, DeviceInfoImplementation>();
			Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IAppInfo, AppInfoImplementation>();

			Mvx.IoCProvider.LazyConstructAndRegisterSingleton<ISeldenorUriBuilder, SeldenorUriBuilder>();
			Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IApiService, ApiService>();
			Mvx.IoCProvider.LazyConstructAndRegisterSingleton<ILicenseValidationService, LicenseValidationService>();
			Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IUserAuthService, UserAuthService>();
			Mvx.IoCProvider.LazyConstructAndRegisterSingleton<ITrackerService, TrackerService>();
			Mvx.IoCProvider.LazyConstructAndRegisterSingleton<ITrackerInfoService, TrackerInfoService>();
			Mvx.IoCProvider.LazyConstructAndRegisterSingleton<ILocationApiService, LocationApiService>();
			Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IGeoLocationService, GeoLocationService>();

			// This first read of UserAuthService constructs it and its dependencies, which is why
			// every registration above has to come first.
			if (UserAuthService.IsAuthenticated)
			{
				ExceptionReporterAdapter.SetUserInfo(SettingsAdapter.UserId, SettingsAdapter.UserFullName);
				RegisterStartViewModel<MainViewModel>();
			}
			else
			{
				ExceptionReporterAdapter.RemoveUserInfo();
				RegisterStartViewModel<LoginViewModel>();
			}
		}

		/// <summary>
		/// Wraps the view model in ExtendedAppStart so the start screen is navigated to at most
		/// once per app start object.
		/// </summary>
		void RegisterStartViewModel<TViewModel>()
			where TViewModel : IMvxViewModel
		{
			RegisterCustomAppStart<ExtendedAppStart<TViewModel>>();
		}
	}
}
