/*
 * Renders one driving segment of a trip list as a single-row grid: a selection bar, the time, an
 * image threaded by a vertical connector line, and three labels for duration, distance and speed.
 * The constructor builds every child once. OnBindingContextChanged swaps the bound
 * TripItemDrivingViewModel, moves the PropertyChanged subscription to it and refills all values
 * through UpdateValues. After that, only IsSelected changes are tracked live, which toggles the
 * selection bar. The other values refresh only when the context changes or UpdateValues is called
 * again.
 */
using System;
using MvvmCross;
using TorriRen.Core.ViewModels.Tracker.Trips;
using Xamarin.Forms;
using FFImageLoading.Forms;
using System.ComponentModel;

namespace TorriRen.UI.Pages.Tracker.Trips
{
    [Preserve(AllMembers = true)]
    public class TripDrivingItemView : TripItemViewBase
    {
        /// <summary>
        /// Shown only while the view model is selected; it sits in column 0, beneath the time
        /// label, which also covers that column.
        /// </summary>
        private readonly BoxView _boxViewSelection;
        private readonly Label _labelTime;
        private readonly Label _labelDuration;
        private readonly Label _labelDistance;
        private readonly Label _labelSpeed;

        /// <summary>
        /// Top and bottom halves of the vertical connector in the image column; the bottom half is
        /// hidden for the last item so the line ends there.
        /// </summary>
        private readonly BoxView _boxViewLineTop;
        private readonly BoxView _boxViewLineBottom;
        private readonly CachedImage _image;

        /// <summary>
        /// Null until a binding context is set; UpdateValues does nothing while it is null.
        /// </summary>
        private TripItemDrivingViewModel ViewModel { get; set; }

        public TripDrivingItemView()
        {

            Padding = PaddingSmall;
            RowSpacing = SpacingSmall;
            ColumnSpacing = SpacingSmall;

            // Columns: 0 holds the selection bar, 1 the time (shared with column 0), 2 the image
            // and connector, and 3 to 5 the duration, distance and speed, which share the
            // remaining width equally.
            ColumnDefinitions = new ColumnDefinitionCollection
            {
                new ColumnDefinition { Width = SizeColumnSmall },
                new ColumnDefinition { Width = SizeColumnBig },
                new ColumnDefinition { Width = WidthColumnImage },
                new ColumnDefinition { Width = GridLength.Star },
                new ColumnDefinition { Width = GridLength.Star },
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

            // Right and bottom bounds are exclusive, so the label covers columns 0 and 1 of row 0
            // and overlays the selection bar.
            Children.Add(
                _labelTime = new Label
                {
                    FontSize = FontDefault,
                    FontAttributes = FontAttributes.Bold,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    TextColor = (Color)Application.Current.Resources["ColorTextPrimary"]
                },
                0, 2,
                0, 1);

            Children.Add(
                _labelDuration = new Label
                {
                    VerticalTextAlignment = TextAlignment.Center,
                    FormattedText = new FormattedString()
                },
                3, 0);

            Children.Add(
                _labelDistance = new Label
                {
                    VerticalTextAlignment = TextAlignment.Center,
                    FormattedText = new FormattedString()
                },
                4, 0);

            Children.Add(
                _labelSpeed = new Label
                {
                    VerticalTextAlignment = TextAlignment.Center,
                    FormattedText = new FormattedString()
                },
                5, 0);

            _boxViewLineTop = new BoxView
            {
                Color = (Color)Application.Current.Resources["ColorPrimary"]
            };
            _boxViewLineBottom = new BoxView
            {
                Color = (Color)Application.Current.Resources["ColorPrimary"]
            };
            _image = new CachedImage
            {
                Source = "ic_road.png",
                WidthRequest = SizeImageDefault,
                HeightRequest = SizeImageDefault
            };

            // Position and height are proportional and the width absolute, so each line is 2 units
            // wide, as in the other rows.
            AbsoluteLayout.SetLayoutFlags(_boxViewLineTop, AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.HeightProportional);
            AbsoluteLayout.SetLayoutFlags(_boxViewLineBottom, AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.HeightProportional);

            AbsoluteLayout.SetLayoutFlags(_image, AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.YProportional);

            // An x of 0.5 centres the line; y 0 with height 0.5 fills the top half of the
            // 42-unit-high layout, and y 1 below fills the bottom half, so the two halves meet
            // behind the image.
            AbsoluteLayout.SetLayoutBounds(_boxViewLineTop, new Rectangle(0.5, 0, 2, 0.5));
            AbsoluteLayout.SetLayoutBounds(_boxViewLineBottom, new Rectangle(0.5, 1, 2, 0.5));
            // Centred, with absolute 28 by 28 bounds; the layout sizes the image from these bounds
            // rather than from its 40-unit size requests.
            AbsoluteLayout.SetLayoutBounds(_image, new Rectangle(0.5, 0.5, SizeImageSmall, SizeImageSmall));

            Children.Add(
                new AbsoluteLayout
                {
                    WidthRequest = WidthColumnImage,
                    HeightRequest = HeightColumnImage,

                    Children =
                    {
                        _boxViewLineTop,
                        _boxViewLineBottom,
                        _image
                    }
                },
                2, 0);

            // ViewModel is still null here, so this returns at once; real values arrive with the
            // binding context.
            UpdateValues();
        }

        protected override void OnBindingContextChanged()
        {
            // Detach from the previous view model first, so a reused cell stops reacting to an
            // item it no longer shows.
            if (ViewModel != null)
                ViewModel.PropertyChanged -= ViewModel_PropertyChanged;

            // A direct cast: a null context gives null, but any other type throws
            // InvalidCastException.
            ViewModel = (TripItemDrivingViewModel)BindingContext;

            UpdateValues();

            // Subscribing after UpdateValues means the first refresh is done here, and later
            // selection changes arrive through ViewModel_PropertyChanged.
            if (ViewModel != null)
                ViewModel.PropertyChanged += ViewModel_PropertyChanged;

            base.OnBindingContextChanged();
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only IsSelected is watched; changes to time, duration, distance, speed or IsLast are
            // not picked up here.
            if (e.PropertyName == nameof(ViewModel.IsSelected))
                UpdateSelectionStatus();
        }

        private void UpdateSelectionStatus()
        {
            _boxViewSelection.IsVisible = ViewModel.IsSelected;
        }

        /// <summary>
        /// Public so the owner can force a full refresh; each span list is cleared before being
        /// rebuilt, so repeated calls never stack spans.
        /// </summary>
        public void UpdateValues()
        {
            if (ViewModel == null)
                return;

            UpdateSelectionStatus();

            // The escaped colon is printed literally, so nine hours five minutes reads 9:05.
            _labelTime.Text = ViewModel.Time.ToString(@"h\:mm");

            _labelDuration.FormattedText.Spans.Clear();
            // Each value label is built the same way: an icon glyph in the icon font and accent
            // colour, then the bold figure, then a small localised unit taken from
            // ViewModel.Resources.
            _labelDuration.FormattedText.Spans.Add(new Span
            {
                Text = "\uF017 ",
                FontFamily = (OnPlatform<string>)Application.Current.Resources["fontAwesome5"],
                TextColor = (Color)Application.Current.Resources["ColorAccent"],

                FontSize = FontSmall
            });
            // Whole hours including days, so a duration of 1 day 2 hours reads as 26.
            _labelDuration.FormattedText.Spans.Add(new Span
            {
                Text = ((int)ViewModel.Duration.TotalHours).ToString("00"),
                FontAttributes = FontAttributes.Bold,

                FontSize = FontDefault
            });
            _labelDuration.FormattedText.Spans.Add(new Span
            {
                Text = " " + ViewModel.Resources["TripsPageLabelHour"] + " ",

                FontSize = FontSmall
            });
            // Minutes component only, as two digits: 26 h 5 min gives 26 in the hours span and 05
            // here.
            _labelDuration.FormattedText.Spans.Add(new Span
            {
                Text = ViewModel.Duration.ToString(@"mm"),
                FontAttributes = FontAttributes.Bold,

                FontSize = FontDefault
            });
            _labelDuration.FormattedText.Spans.Add(new Span
            {
                Text = " " + ViewModel.Resources["TripsPageLabelMinutes"],

                FontSize = FontSmall
            });

            _labelDistance.FormattedText.Spans.Clear();
            _labelDistance.FormattedText.Spans.Add(new Span
            {
                Text = "\uF4D7 ",
                FontFamily = (OnPlatform<string>)Application.Current.Resources["fontAwesome5"],
                TextColor = (Color)Application.Current.Resources["ColorAccent"],

                FontSize = FontSmall
            });
            // Two decimals with a dot separator via GetFormattedString, so 12.5 becomes 12.50.
            _labelDistance.FormattedText.Spans.Add(new Span
            {
                Text = GetFormattedString(ViewModel.Distance),
                FontAttributes = FontAttributes.Bold,

                FontSize = FontDefault
            });
            _labelDistance.FormattedText.Spans.Add(new Span
            {
                Text = " " + ViewModel.Resources["TripsPageLabelKilometers"],

                FontSize = FontSmall
            });

            _labelSpeed.FormattedText.Spans.Clear();
            _labelSpeed.FormattedText.Spans.Add(new Span
            {
                Text = "\uF3FD ",
                FontFamily = (OnPlatform<string>)Application.Current.Resources["fontAwesome5"],
                TextColor = (Color)Application.Current.Resources["ColorAccent"],

                FontSize = FontSmall
            });
            _labelSpeed.FormattedText.Spans.Add(new Span
            {
                Text = GetFormattedString(ViewModel.Speed),
                FontAttributes = FontAttributes.Bold,

                FontSize = FontDefault
            });
            _labelSpeed.FormattedText.Spans.Add(new Span
            {
                Text = " " + ViewModel.Resources["TripsPageLabelKilometersPerHour"],

                FontSize = FontSmall
            });

            // Hides the lower connector half on the last item; the upper half always stays,
            // joining this row to the one above.
            _boxViewLineBottom.IsVisible = !ViewModel.IsLast;
        }
    }
}
