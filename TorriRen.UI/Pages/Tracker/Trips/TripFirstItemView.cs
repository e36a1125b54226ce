/*
 * Renders the first stop of a trip as a single-row grid holding a selection bar, an image with a
 * connector line running down from it, and a details label. Unlike the driving row, it has only
 * the lower connector half, so the line starts at this item. OnBindingContextChanged rebinds to a
 * TripItemViewModel, moves the PropertyChanged subscription and refreshes through UpdateValues;
 * after that, Details and IsSelected changes are applied live.
 */
using MvvmCross;
using TorriRen.Core.ViewModels.Tracker.Trips;
using Xamarin.Forms;
using FFImageLoading.Forms;

namespace TorriRen.UI.Pages.Tracker.Trips
{
    [Preserve(AllMembers = true)]
    public class TripFirstItemView : TripItemViewBase
    {
        private readonly BoxView _boxViewSelection;
        private readonly Label _labelDetails;

        private readonly CachedImage _image;
        private readonly BoxView _boxViewLineBottom;

        /// <summary>
        /// UpdateSelectionStatus and UpdateDetails use this without a null check; they are reached
        /// only after the null test in UpdateValues or from the handler, which is attached only to
        /// a non-null model.
        /// </summary>
        private TripItemViewModel ViewModel { get; set; }

        public TripFirstItemView()
        {
            Padding = PaddingSmall;
            RowSpacing = SpacingSmall;
            ColumnSpacing = SpacingSmall;

            ColumnDefinitions = new ColumnDefinitionCollection
            {
                new ColumnDefinition { Width = SizeColumnSmall },
                new ColumnDefinition { Width = SizeColumnBig },
                new ColumnDefinition { Width = WidthColumnImage },
                new ColumnDefinition { Width = GridLength.Star }
            };

            RowDefinitions = new RowDefinitionCollection
            {
                new RowDefinition { Height = GridLength.Auto }
            };

            Children.Add(
                _boxViewSelection = new BoxView
                {
                    Color = (Color)Application.Current.Resources["ColorPrimary"]
                },
                0, 0);

            // Placed in column 3, the star column, so the details take whatever width the fixed
            // columns leave.
            Children.Add(
                _labelDetails = new Label
                {
                    FontSize = FontSmall,
                    VerticalTextAlignment = TextAlignment.Center,
                    TextColor = (Color)Application.Current.Resources["ColorTextPrimaryLight"]
                },
                3, 0);

            _boxViewLineBottom = new BoxView
            {
                Color = (Color)Application.Current.Resources["ColorPrimary"]
            };
            _image = new CachedImage
            {
                Source = "ic_parking.png",
                WidthRequest = SizeImageDefault,
                HeightRequest = SizeImageDefault
            };

            AbsoluteLayout.SetLayoutFlags(_boxViewLineBottom, AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.HeightProportional);

            AbsoluteLayout.SetLayoutFlags(_image, AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.YProportional);

            // Anchored to the bottom edge at half the layout's height, so the line runs from
            // behind the image down to the next row.
            AbsoluteLayout.SetLayoutBounds(_boxViewLineBottom, new Rectangle(0.5, 1, 2, 0.5));
            AbsoluteLayout.SetLayoutBounds(_image, new Rectangle(0.5, 0.5, SizeImageSmall, SizeImageSmall));

            Children.Add(
                new AbsoluteLayout
                {
                    WidthRequest = WidthColumnImage,
                    HeightRequest = HeightColumnImage,

                    Children =
                    {
                        _boxViewLineBottom,
                        _image
                    }
                },
                2, 0);

            // ViewModel is still null here, so this returns immediately.
            UpdateValues();
        }

        protected override void OnBindingContextChanged()
        {
            if (ViewModel != null)
                ViewModel.PropertyChanged -= ViewModel_PropertyChanged;

            // A null context is allowed; any type other than TripItemViewModel makes the cast
            // throw.
            ViewModel = (TripItemViewModel)BindingContext;

            UpdateValues();

            if (ViewModel != null)
                ViewModel.PropertyChanged += ViewModel_PropertyChanged;

            base.OnBindingContextChanged();
        }

        private void ViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Details and IsSelected each update their own control; any other property, including
            // IsLast, is ignored until the next context change.
            if (e.PropertyName == nameof(ViewModel.Details))
                UpdateDetails();
            else if (e.PropertyName == nameof(ViewModel.IsSelected))
                UpdateSelectionStatus();

        }

        public void UpdateValues()
        {
            if (ViewModel == null)
                return;

            // IsLast is read only here, so the line's visibility follows it only on a full
            // refresh.
            _boxViewLineBottom.IsVisible = !ViewModel.IsLast;

            UpdateSelectionStatus();
            UpdateDetails();
        }

        private void UpdateSelectionStatus()
        {
            _boxViewSelection.IsVisible = ViewModel.IsSelected;
        }

        private void UpdateDetails()
        {
            _labelDetails.Text = ViewModel.Details;
        }
    }
}
