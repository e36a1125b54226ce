/*
 * Shows a tracker view model as a root tabbed page wrapped in navigation, building two tabs in
 * code: details and trips, each bound to the matching child view model.
 */
using MvvmCross;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using TorriRen.Core.ViewModels.Tracker;
using TorriRen.UI.Pages.Tracker.Trips;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;

namespace TorriRen.UI.Pages.Tracker
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxTabbedPagePresentation(TabbedPosition.Root, WrapInNavigationPage = true)]
    [Preserve(AllMembers = true)]
    public partial class TrackerInfoPage : MvxTabbedPage<TrackerInfoViewModel>
    {
        public TrackerInfoPage()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Tabs are built here rather than in the constructor because ViewModel comes from the
            // binding context, which is only set later.
            var detailsPage = new TrackerDetailsPage
            {
                ViewModel = ViewModel.DetailsViewModel
            };
            var tripsPage = new TripsPage
            {
                ViewModel = ViewModel.TripsViewModel
            };
            
            // Adding order sets tab order: details first, trips second.
            Children.Add(detailsPage);
            Children.Add(tripsPage);
        }
    }
}
