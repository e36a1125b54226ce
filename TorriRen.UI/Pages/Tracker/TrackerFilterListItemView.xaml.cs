/*
 * Shows a tracker filter's icon in a list item: whenever the binding context changes, the image is
 * cleared and then, for a TrackerFilterListViewModel, refilled from its Icon bytes.
 */
using MvvmCross;
using TorriRen.Core.ViewModels.Tracker;
using TorriRen.UI.ValueConverters;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorriRen.UI.Pages.Tracker
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [Preserve(AllMembers = true)]
    public partial class TrackerFilterListItemView
    {
        readonly ByteToImageSourceConverter _converter;

        public TrackerFilterListItemView()
        {
            // Required for Xamarin
            InitializeComponent();

            _converter = new ByteToImageSourceConverter();

            cachedImage.CacheKeyFactory = new Views.FFImageLoading.CustomCacheKeyFactory();
        }

        protected override void OnBindingContextChanged()
        {
            // Clearing first means a context of any other type leaves no image, rather than the
            // previous item's icon.
            cachedImage.Source = null;

            if (BindingContext is TrackerFilterListViewModel viewModel)
            {
                cachedImage.Source = _converter.SimpleConvert<ImageSource>(viewModel.Icon);
            }

            base.OnBindingContextChanged();
        }
    }
}
