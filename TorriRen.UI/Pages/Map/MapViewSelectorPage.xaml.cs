/*
 * Popup page that sizes its content frame from the allocated page size and passes list taps to the
 * view model's selection command, clearing the list selection after each tap.
 */
using System;
using MvvmCross;
using MvvmCross.Forms.Views;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TorriRen.Core.ViewModels.Map;

namespace TorriRen.UI.Pages.Map
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	[Preserve(AllMembers = true)]
	public partial class MapViewSelectorPage : MvxPopupPage<MapViewSelectorViewModel>
	{
		public MapViewSelectorPage ()
		{
			InitializeComponent ();
		}

		protected override void OnSizeAllocated(double width, double height)
		{
			if(width > 0 && height > 0)
			{
				// Width above 450 gets a fixed 400; otherwise 80%, e.g. 400 gives 320.
				if(width > 450)
				{
					frameContent.WidthRequest = 400;
				}
				else
				{
					frameContent.WidthRequest = width * 0.8;
				}

				// Height is capped at 500, e.g. 800 gives 500 and 500 gives 400.
				frameContent.HeightRequest = Math.Min(500, height * 0.8);
			}

			base.OnSizeAllocated(width, height);
		}

		void Handle_ItemSelected (object sender, SelectedItemChangedEventArgs e)
		{
			if (e.SelectedItem == null)
				return;

			// The item is kept before clearing because the reset raises this handler again with a
			// null item, which the check above ignores.
			var item = e.SelectedItem;
			((ListView)sender).SelectedItem = null;

			if(item is MapViewItemViewModel itemVM)
				ViewModel.SelectItemCommand.Execute(itemVM);
		}
	}
}
