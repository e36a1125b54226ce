/*
 * Hosts the tracker list, hands each tapped item to the view model's select command and clears the
 * row highlight. On each new positive size it sets the list's side margins from the device's
 * safe-area insets.
 */
using TorriRen.Core.ViewModels.Tracker;
using MvvmCross;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorriRen.UI.Pages.Tracker
{
    [Preserve(AllMembers = true)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, Position = MasterDetailPosition.Detail, NoHistory = true, WrapInNavigationPage = true)]
    public partial class TrackerListPage : MvxContentPage<TrackerListViewModel>
    {
        /// <summary>
        /// Last size handled, so a repeat allocation with the same dimensions skips the margin
        /// update.
        /// </summary>
        private double _lastWidth;
        private double _lastHeight;

        public TrackerListPage()
        {
            InitializeComponent();
        }

        void Handle_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem == null)
                return;

            var selectedItem = e.SelectedItem;

            ((ListView)sender).SelectedItem = null;

            // Only TrackerListItemViewModel items reach the command; any other item is dropped.
            if (selectedItem is TrackerListItemViewModel tracker)
                ViewModel.SelectItemCommand.Execute(tracker);
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            // Ignore unallocated changes.
            if (width <= 0 || height <= 0)
            {
                base.OnSizeAllocated(width, height);
                return;
            }

            // Ignore same size (when keyboard shows for instance).
            if (_lastWidth == width && _lastHeight == height)
            {
                base.OnSizeAllocated(width, height);
                return;
            }
            _lastWidth = width;
            _lastHeight = height;

            if (ViewModel?.DeviceInfoAdapter == null)
            {
                base.OnSizeAllocated(width, height);
                return;
            }

            // Adapt sides for iphone X
            var safeAreaInsets = ViewModel.DeviceInfoAdapter.SafeAreaInsets;

            // Each side uses its inset when positive, else 6. Example: insets left 44, right 0
            // give a margin of 44,0,6,0.
            listView.Margin = new Thickness(safeAreaInsets.Left > 0 ? safeAreaInsets.Left : 6, 0, safeAreaInsets.Right > 0 ? safeAreaInsets.Right : 6, 0);

            base.OnSizeAllocated(width, height);
        }
    }
}
