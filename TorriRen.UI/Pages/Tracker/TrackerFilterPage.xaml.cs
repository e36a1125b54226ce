/*
 * Popup page for the tracker filter view model: it sizes its content frame to the space it is
 * given and passes tapped list rows to the view model's select command.
 */
using MvvmCross;
using MvvmCross.Forms.Views;
using Rg.Plugins.Popup.Pages;
using TorriRen.Core.ViewModels.Tracker;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorriRen.UI.Pages.Tracker
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [Preserve(AllMembers = true)]
    public partial class TrackerFilterPage : MvxPopupPage<TrackerFilterViewModel>
    {
        public TrackerFilterPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Frame width: at width 360 it becomes 360 × 0.8 = 288; above 450 it is fixed at 400.
        /// Non-positive sizes are ignored.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            if ((width > 0) && (height > 0))
            {
                if (width > 450)
                {
                    frameContent.WidthRequest = 400;
                }
                else
                {
                    frameContent.WidthRequest = (width * 0.8);
                }
            }

            base.OnSizeAllocated(width, height);
        }

        void Handle_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem == null)
                return;

            var itemViewModel = e.SelectedItem;
            var listView = (sender as ListView);
            // Clearing the selection lets the same row be tapped again; the null-selection event
            // this raises is dropped by the check above.
            listView.SelectedItem = null;

            // Rows that are not filter item view models are deselected but never sent to the
            // command.
            if (itemViewModel is TrackerFilterItemViewModelBase filterItem)
            {
                ViewModel.SelectItemCommand.Execute(filterItem);
            }
        }
    }
}
