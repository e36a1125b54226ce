/*
 * Fills a list row's two images and three labels straight from a TrackerListItemViewModel each
 * time the binding context changes, clearing them otherwise. Tapping the icon label walks up to
 * the hosting ListView's TrackerListViewModel and opens details for this row's item.
 */
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Forms.Views;
using MvvmCross.Logging;
using Rg.Plugins.Popup.Contracts;
using TorriRen.Core.ViewModels.Tracker;
using TorriRen.UI.Effects;
using TorriRen.UI.ValueConverters;
using TorriRen.UI.Views.FFImageLoading;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorriRen.UI.Pages.Tracker
{
    [Preserve(AllMembers = true)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TrackerListItemView : Grid
    {
        /// <summary>
        /// One converter instance turns both icon byte values into image sources on every rebind.
        /// </summary>
        private readonly ByteToImageSourceConverter _converter;

        public TrackerListItemView()
        {
            InitializeComponent();
            
            _converter = new ByteToImageSourceConverter();

            // Both images share a single cache key factory instance.
            statusImage.CacheKeyFactory = iconImage.CacheKeyFactory = new CustomCacheKeyFactory();

            iconLabel.TapCommand = new MvxCommand(() =>
            {
                // The tap does nothing unless this row is the direct child of a ViewCell inside a
                // ListView whose context is a TrackerListViewModel.
                if (Parent is ViewCell viewCell &&
                    viewCell.Parent is ListView listView &&
                    listView.BindingContext is TrackerListViewModel viewModel &&
                    BindingContext is TrackerListItemViewModel listItemViewModel)
                {
                    viewModel.OpenDetailsCommand.Execute(listItemViewModel);
                }
            });
        }

        protected override void OnBindingContextChanged()
        {
            // Both images are cleared up front, so they stay empty when the new context is not a
            // row view model.
            statusImage.Source = iconImage.Source = default;

            if (BindingContext is TrackerListItemViewModel trackerListItemViewModel)
            {
                iconImage.Source = _converter.SimpleConvert<ImageSource>(trackerListItemViewModel.MarkerIcon);
                statusImage.Source = _converter.SimpleConvert<ImageSource>(trackerListItemViewModel.StatusIcon);
                titleLabel.Text = trackerListItemViewModel.Name;
                timeLabel.Text = trackerListItemViewModel.Time;
                groupLabel.Text = trackerListItemViewModel.Group;
            }
            else
            {
                groupLabel.Text = timeLabel.Text = titleLabel.Text = default;
            }

            base.OnBindingContextChanged();
        }
    }
}
