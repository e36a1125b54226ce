/*
 * Runs the Android startup and popup paths. ResumeTests uses the server from ServerFixture and a
 * saved session whose last credential check is two days old. Startup therefore revalidates, finds
 * no licence, signs the user out and lands on the login page, which must alert exactly once.
 * PopupResultTests opens the trip settings popup through the navigation service and checks what
 * each close command hands back to the caller.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using MvvmCross;
using MvvmCross.Navigation;
using Rg.Plugins.Popup.Services;
using TorriRen.Core.Models.Base;
using TorriRen.Core.Services.UserAuth;
using TorriRen.Core.ViewModels.Tracker.Trips;
using TorriRen.Tests.Server;
using TorriRen.UI.Pages.Tracker.Trips;
using TorriRen.UI.Pages.UserAuth;
using Xamarin.Essentials.Implementation;
using Xamarin.Forms;
using Xunit;

namespace TorriRen.Tests.Droid
{
	[Collection(AppCollection.Name)]
	public class ResumeTests : IClassFixture<ServerFixture>
	{
		readonly ServerFixture _server;

		public ResumeTests(ServerFixture server) => _server = server;

		[Fact]
		public async Task StaleSessionWithoutLicenceIsSignedOutAndLoginAlertsOnce()
		{
			ServerApp.Start(_server, "anna", "anna2024", "10017", "Nord", "Alle");
			// Two days back is past the recheck interval, so validation does a full login round
			// trip.
			new PreferencesImplementation().Set("TorriRen.v1.LastCredentialsCheckUtc", DateTime.UtcNow.AddDays(-2).Ticks);
			var setup = DroidHost.Start();

			await setup.ValidateSavedCredentialsAsync();

			Assert.False(Mvx.IoCProvider.Resolve<IUserAuthService>().IsAuthenticated);
			var main = Assert.IsType<NavigationPage>(Application.Current.MainPage);
			var login = Assert.IsType<LoginPage>(main.CurrentPage);
			var dialogs = (UserDialogsImplementation)UserDialogs.Instance;
			// The first appearing of the page shows the invalid-licence alert.
			main.SendAppearing();
			Assert.Equal(login.ViewModel.Resources["LoginPageDialogInvalidLicenseTitle"], dialogs.Dialog.Title);

			// The alert is dismissed, and a second appearing must not show it again.
			dialogs.Pick(0);
			main.SendDisappearing();
			main.SendAppearing();
			Assert.Null(dialogs.Dialog);
		}
	}

	[Collection(AppCollection.Name)]
	public class PopupResultTests
	{
		static async Task<ValueWrapper<bool>> ShowAndClose(Func<TripsSettingsViewModel, ICommand> close)
		{
			// Navigate returns a task that completes with the popup's result only once the popup
			// closes, so the test keeps the task and awaits it after closing.
			var result = Mvx.IoCProvider.Resolve<IMvxNavigationService>().Navigate<TripsSettingsViewModel, ValueWrapper<bool>>();
			var popup = Assert.IsType<TripsSettingsPage>(PopupNavigation.Instance.PopupStack.Last());
			var vm = (TripsSettingsViewModel)popup.BindingContext;
			vm.MinDurationForTripInMinutes += 7;
			close(vm).Execute(null);
			// The five-second limit makes a popup that never closes fail the test instead of
			// hanging it.
			var value = await result.WaitAsync(TimeSpan.FromSeconds(5));
			// The closed popup must be gone from the popup stack.
			Assert.DoesNotContain(popup, PopupNavigation.Instance.PopupStack);
			return value;
		}

		[Fact]
		public async Task ClosedWithAValueHandsItBackAndCancelledHandsBackNull()
		{
			DroidHost.Start();

			// The update command hands back true. Cancel hands back null rather than a wrapped
			// false.
			Assert.True((bool)await ShowAndClose(vm => vm.UpdateCommand));
			Assert.Null(await ShowAndClose(vm => vm.CancelCommand));
		}
	}
}
