/*
 * Shows a tracker's details on a tab, with its marker icon and a smaller status icon overlaid on
 * it. The constructor builds the byte converter and image cache keys, and OnViewModelSet later
 * turns the view model's icon bytes into image sources.
 */
using TorriRen.UI.Effects;
using TorriRen.UI.ValueConverters;
using TorriRen.UI.Views.FFImageLoading;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorriRen.UI.Pages.Tracker
{
    using MvvmCross;
    using MvvmCross.Forms.Presenters.Attributes;
    using MvvmCross.Forms.Views;
    using MvvmCross.UI;
    using TorriRen.Core.ViewModels.Tracker;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxTabbedPagePresentation(TabbedPosition.Tab, WrapInNavigationPage = false)]
    [Preserve(AllMembers = true)]
    public partial class TrackerDetailsPage : MvxContentPage<TrackerDetailsViewModel>
    {
        private readonly ByteToImageSourceConverter _converter;

        public TrackerDetailsPage()
        {
            InitializeComponent();

            _converter = new ByteToImageSourceConverter();
            // Both images share one cache-key factory instance.
            subIconImage.CacheKeyFactory = iconImage.CacheKeyFactory = new CustomCacheKeyFactory();
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            // Skips size passes that report zero or negative sizes.
            if (width > 0 && height > 0)
            {
                // Leaves 24 units of margin, capped at 640: width 400 gives 376, and width 1000
                // gives 640.
                plotView.WidthRequest = grid.WidthRequest = System.Math.Min(width - 24, 640);
                // Places a 24×24 box at x = layoutImage width / 2 + 16 and y = its height − 24, so
                // a 200×100 layout puts it at (116, 76).
                AbsoluteLayout.SetLayoutBounds(subIconImage, new Rectangle(layoutImage.Width / 2 + ((80 / 2) - 24), layoutImage.Height - 24, 24, 24));
            }

            base.OnSizeAllocated(width, height);
        }

        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();

            // If Tracker or the icon is null, the image keeps its current source.
            if (ViewModel.Tracker?.MarkerIcon != null)
            {
                iconImage.Source = _converter.SimpleConvert<ImageSource>(ViewModel.Tracker.MarkerIcon);
            }

            if (ViewModel.Tracker?.StatusIcon != null)
            {
                subIconImage.Source = _converter.SimpleConvert<ImageSource>(ViewModel.Tracker.StatusIcon);
            }
        }
    }
}
