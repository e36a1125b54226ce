/*
 * Master pane of a master-detail layout: when a list row is picked, the page clears the selection,
 * has its view model activate the chosen menu item, and hides the flyout if the page is hosted in
 * one.
 */
using MvvmCross;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using TorriRen.Core.Localization;
using TorriRen.Core.ViewModels.Main;
using TorriRen.Core.ViewModels.Settings;
using TorriRen.UI.ValueConverters;
using System;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Xaml;

namespace TorriRen.UI.Pages.Main
{
    [Preserve(AllMembers = true)]
    [MvxMasterDetailPagePresentation(
        Position = MasterDetailPosition.Master,
        WrapInNavigationPage = false)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainMenuPage : MvxContentPage<MainMenuViewModel>
    {
        public MainMenuPage()
        {
            InitializeComponent();
        }

        void Handle_ItemSelected(object sender, Xamarin.Forms.SelectedItemChangedEventArgs e)
        {
            // Clearing SelectedItem below raises this event again with null, and returning here
            // ends that second call.
            if (e.SelectedItem == null)
                return;

            var item = e.SelectedItem;
            var listView = sender as ListView;
            // Resetting the selection lets the same row be tapped again and still raise the event.
            listView.SelectedItem = null;

            if (item is MainMenuItemViewModel menuItem)
            {
                // Only menu item view models are acted on; any other item is ignored.
                ViewModel.ActivateMenuItem(menuItem.Type, true);

                // Close the flyout manually
                if (Parent is FlyoutPage flyoutPage)
                {
                    flyoutPage.IsPresented = false;
                }
            }
        }
    }
}
