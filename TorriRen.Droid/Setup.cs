/*
 * Starts MvvmCross for the Android app with a Forms page presenter, the shared App and a log
 * factory that discards output. InitializeFirstChance fills the container with the Android
 * adapters. ValidateSavedCredentialsAsync needs that container filled, because it resolves the
 * auth and navigation services from Mvx.IoCProvider.
 */
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using MvvmCross;
using MvvmCross.Core;
using MvvmCross.Forms.Presenters;
using MvvmCross.IoC;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using MvvmCross.Views;
using TorriRen.Core;
using TorriRen.Core.Adapters;
using TorriRen.Core.Models;
using TorriRen.Core.Services.UserAuth;
using TorriRen.Core.ViewModels.UserAuth;
using TorriRen.Droid.Adapters;
using TorriRen.Raygun;

namespace TorriRen.Droid
{
    /// <summary>
    /// Registers the platform adapters before App.Initialize and shows pages through the Forms
    /// presenter.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class Setup : MvxSetup
    {
        readonly Xamarin.Forms.Application _formsApplication;

        public Setup(Xamarin.Forms.Application formsApplication)
        {
            _formsApplication = formsApplication;
        }

        /// <summary>
        /// NullLoggerFactory hands out loggers that drop every message.
        /// </summary>
        protected override ILoggerFactory CreateLogFactory() => NullLoggerFactory.Instance;

        protected override IMvxApplication CreateApp(IMvxIoCProvider iocProvider) => new App();

        protected override IMvxViewDispatcher CreateViewDispatcher() => new MvxFormsPagePresenter(_formsApplication);

        protected override void InitializeFirstChance(IMvxIoCProvider iocProvider)
        {
            // One Raygun adapter answers three interfaces, so exception reports, network stats and
            // view stats share this single instance.
            var raygun = new RaygunAdapter(iocProvider.Resolve<ILoggerFactory>());
            iocProvider.RegisterSingleton<IExceptionReporterAdapter>(raygun);
            iocProvider.RegisterSingleton<INetworkStatsAdapter>(raygun);
            iocProvider.RegisterSingleton<IViewStatsAdapter>(raygun);
            // Lazy registrations build each adapter the first time it is resolved, not here;
            // ExtendedUserDialogs, for example, reads UserDialogs.Instance only then.
            iocProvider.LazyConstructAndRegisterSingleton<IDevExpressUpgradeAdapter, DevExpressUpgradeAdapter>();
            iocProvider.LazyConstructAndRegisterSingleton<IDeviceInfoAdapter, DeviceInfoAdapter>();
            iocProvider.LazyConstructAndRegisterSingleton<ILocaleAdapter, LocaleAdapter>();
            iocProvider.LazyConstructAndRegisterSingleton<IAppInfoAdapter, AppInfoAdapter>();
            iocProvider.LazyConstructAndRegisterSingleton<IExtendedUserDialogs, ExtendedUserDialogs>();
            iocProvider.LazyConstructAndRegisterSingleton<IGoogleApiAdapter, GoogleApiAdapter>();
            iocProvider.LazyConstructAndRegisterSingleton<INativeHttpAdapter, NativeHttpAdapter>();
        }

        /// <summary>
        /// A saved sign-in whose password or licence no longer holds is signed out and sent to Login
        /// with the reason, which Login shows once; other outcomes leave the user where they are.
        /// </summary>
        public async Task ValidateSavedCredentialsAsync()
        {
            var userAuthService = Mvx.IoCProvider.Resolve<IUserAuthService>();
            var result = await userAuthService.ValidateSavedCredentialsAsync();
            // A failed check (IsOk false) and every other validation result leave the saved
            // sign-in as it is.
            if (result.IsOk && (result.Data == CredentialsValidationResult.InvalidUsernamePassword || result.Data == CredentialsValidationResult.InvalidLicense))
            {
                // Sign-out is awaited before navigating, so it has finished by the time Login
                // opens.
                await userAuthService.LogOutAsync();
                // The validation result is passed to LoginViewModel as its navigation parameter.
                await Mvx.IoCProvider.Resolve<IMvxNavigationService>().Navigate<LoginViewModel, CredentialsValidationResult>(result.Data);
            }
        }
    }
}
