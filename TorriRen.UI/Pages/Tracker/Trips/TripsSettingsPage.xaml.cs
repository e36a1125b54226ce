/*
 * Popup page for trip settings that focuses its text entry when shown, selects the entry's whole
 * text in a focus handler, and sizes its content frame from the width it is given.
 */
using MvvmCross;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TorriRen.Core.ViewModels.Tracker.Trips;

using Rg.Plugins.Popup.Animations;

using TorriRen.UI.Effects;
using Rg.Plugins.Popup.Enums;

namespace TorriRen.UI.Pages.Tracker.Trips {
	[Preserve(AllMembers = true)]
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TripsSettingsPage : MvxPopupPage<TripsSettingsViewModel> {

		public TripsSettingsPage() {

			InitializeComponent();
		}

		protected override void OnAppearing() {

			base.OnAppearing();

			entry.Focus();
		}

		//! FRAMEWORK METHODS

		protected override void OnSizeAllocated(double width, double height) {

			// Zero or negative sizes are skipped, so the frame keeps its previous width request.
			if(width > 0 && height > 0) {

				if(width > 450) {
					frameContent.WidthRequest = 400;
				}
				else {
					// For example, width 400 gives 320; any width above 450 gets a fixed 400.
					frameContent.WidthRequest = width * 0.8;
				}
			}

			base.OnSizeAllocated(width, height);
		}

		//! PRIVATE METHODS

		private void OnEntryFocused(object sender, FocusEventArgs args) {

			var text = entry.Text;

			// Null or empty text leaves the cursor untouched.
			if(text != null && text.Length > 0) {
				entry.CursorPosition = 0;
				entry.SelectionLength = text.Length;
			}
		}
	}
}
