/*
 * Shows one runtime entry of a trip timeline as a single grid row: a selection bar, a time label,
 * an icon column with connecting lines, and a duration label. When the binding context changes,
 * the view unhooks the previous TripItemRuntimeViewModel, fills every text from the new one
 * through UpdateValues, then handles only IsSelected changes to toggle the selection bar. Lines
 * above and below the icon are hidden for the first and last items, so the timeline stops at its
 * ends.
 */
using FFImageLoading.Forms;
using System.ComponentModel;
using TorriRen.Core.ViewModels.Tracker.Trips;
using Xamarin.Forms;
using MvvmCross;

namespace TorriRen.UI.Pages.Tracker.Trips
{
    [MvvmCross.Preserve(AllMembers = true)]
    public class TripRuntimeItemView : TripItemViewBase
    {
        private readonly BoxView _boxViewSelection;
        private readonly Label _labelTime, _labelRuntime;
        private readonly BoxView _boxViewLineTop;
        private readonly BoxView _boxViewLineBottom;
        private readonly CachedImage _image;

        /// <summary>
        /// Kept separately from BindingContext so the handler can be removed from the previous view
        /// model before the new one is taken.
        /// </summary>
        TripItemRuntimeViewModel ViewModel { get; set; }

        public TripRuntimeItemView()
        {
            Padding = PaddingSmall;

            RowSpacing = SpacingSmall;
            ColumnSpacing = SpacingSmall;

            // The columns hold the selection bar, a wider column, the icon, and the remaining
            // width for the duration; the time label spans the first two.
            ColumnDefinitions = new ColumnDefinitionCollection()
            {
                new ColumnDefinition
                {
                    Width = SizeColumnSmall
                },
                new ColumnDefinition
                {
                    Width = SizeColumnBig
                },
                new ColumnDefinition
                {
                    Width = WidthColumnImage
                },
                new ColumnDefinition
                {
                    Width = GridLength.Star
                }
            };

            RowDefinitions = new RowDefinitionCollection()
            {
                new RowDefinition()
                {
                    Height = GridLength.Auto
                }
            };


            // The selection bar and the time label share column 0; the label is added later, so it
            // is drawn over the bar.
            Children.Add(_boxViewSelection = new BoxView { Color = (Color)Application.Current.Resources["ColorPrimary"] }, 0, 0);
            // The four-index Add uses exclusive right and bottom bounds, so 0, 2, 0, 1 places the
            // label in columns 0 and 1 of row 0.
            Children.Add(_labelTime = new Label
            {
                FontSize = FontDefault,
                FontAttributes = FontAttributes.Bold,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = (Color)Application.Current.Resources["ColorTextPrimary"]
            }, 0, 2, 0, 1);

            Children.Add(_labelRuntime = new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                FormattedText = new FormattedString()
            }, 3, 0);

            // These three views go into an AbsoluteLayout in the icon column rather than straight
            // into the grid.
            _boxViewLineTop = new BoxView { Color = (Color)Application.Current.Resources["ColorPrimary"] };
            _boxViewLineBottom = new BoxView { Color = (Color)Application.Current.Resources["ColorPrimary"] };
            _image = new CachedImage
            {
                Source = "ic_runtime.png",
                WidthRequest = SizeImageDefault,
                HeightRequest = SizeImageDefault
            };

            // Position and height are proportional, but width stays absolute, so each line is 2
            // units wide whatever the column width.
            AbsoluteLayout.SetLayoutFlags(_boxViewLineTop, AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.HeightProportional);
            AbsoluteLayout.SetLayoutFlags(_boxViewLineBottom, AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.HeightProportional);
            AbsoluteLayout.SetLayoutFlags(_image, AbsoluteLayoutFlags.PositionProportional);

            // With x 0.5, both lines are centred horizontally; y 0 puts the top half-height line
            // at the top and y 1 puts the bottom one at the bottom, so together they span the full
            // height.
            AbsoluteLayout.SetLayoutBounds(_boxViewLineTop, new Rectangle(0.5, 0, 2, 0.5));
            AbsoluteLayout.SetLayoutBounds(_boxViewLineBottom, new Rectangle(0.5, 1, 2, 0.5));
            AbsoluteLayout.SetLayoutBounds(_image, new Rectangle(0.5, 0.5, SizeImageSmall, SizeImageSmall));

            // The image is added last, so it is drawn over the point where the two lines meet.
            Children.Add(new AbsoluteLayout
            {
                WidthRequest = WidthColumnImage,
                HeightRequest = HeightColumnImage,
                Children =
                {
                    _boxViewLineTop,
                    _boxViewLineBottom,
                    _image
                }
            }, 2, 0);

            UpdateValues();
        }

        protected override void OnBindingContextChanged()
        {
            // Without detaching, the old view model would keep toggling this view's selection bar
            // and keep the view referenced.
            if (ViewModel != null)
                ViewModel.PropertyChanged -= ViewModel_PropertyChanged;

            // A direct cast throws if the context is another type; a null context leaves ViewModel
            // null, so UpdateValues returns early and no handler is attached.
            ViewModel = (TripItemRuntimeViewModel)BindingContext;

            UpdateValues();

            if (ViewModel != null)
                ViewModel.PropertyChanged += ViewModel_PropertyChanged;

            base.OnBindingContextChanged();
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Time, Runtime, IsFirst and IsLast are read only in UpdateValues, so they refresh
            // only when the binding context changes.
            if (e.PropertyName == nameof(TripItemRuntimeViewModel.IsSelected))
                UpdateSelectionStatus();
        }

        private void UpdateSelectionStatus()
        {
            // ViewModel is non-null here because callers are UpdateValues after its null check and
            // the handler, which is attached only to a non-null view model.
            _boxViewSelection.IsVisible = ViewModel.IsSelected;
        }

        public void UpdateValues()
        {
            if (ViewModel == null) return;

            UpdateSelectionStatus();

            // Hours without a leading zero, then two-digit minutes, for example 9:05.
            _labelTime.Text = ViewModel.Time.ToString(@"h\:mm");

            // Clearing first stops repeated calls from appending a second copy of the spans.
            _labelRuntime.FormattedText.Spans.Clear();
            _labelRuntime.FormattedText.Spans.Add(new Span
            {
                Text = $"\uf017 ",
                FontFamily = (OnPlatform<string>)Application.Current.Resources["fontAwesome5"],
                TextColor = (Color)Application.Current.Resources["ColorAccent"],
                FontSize = FontSmall
            });
            // Whole hours including days, two digits at least, so 26 h 30 min shows as "26" and
            // "30".
            _labelRuntime.FormattedText.Spans.Add(new Span
            {
                Text = ((int)ViewModel.Runtime.TotalHours).ToString("00"),
                FontAttributes = FontAttributes.Bold,
                FontSize = FontDefault
            });
            // The hour unit is a localized string from the view model, padded with spaces on both
            // sides.
            _labelRuntime.FormattedText.Spans.Add(new Span
            {
                Text = $" {ViewModel.Resources["TripsPageLabelHour"]} ",
                FontSize = FontSmall
            });
            // The mm format gives only the 0–59 minutes component, because days and hours are
            // already counted in the hours span.
            _labelRuntime.FormattedText.Spans.Add(new Span
            {
                Text = ViewModel.Runtime.ToString(@"mm"),
                FontAttributes = FontAttributes.Bold,
                FontSize = FontDefault
            });
            _labelRuntime.FormattedText.Spans.Add(new Span
            {
                Text = $" {ViewModel.Resources["TripsPageLabelMinutes"]}",
                FontSize = FontSmall
            });

            // An item that is both first and last shows the icon with no lines.
            _boxViewLineTop.IsVisible = !ViewModel.IsFirst;
            _boxViewLineBottom.IsVisible = !ViewModel.IsLast;
        }

        private string BatteryIcon
        {
            get
            {
                if (ViewModel == null)
                    return string.Empty;

                if (ViewModel.BatteryPower > 80)
                    return "\uf240";
                if (ViewModel.BatteryPower > 60)
                    return "\uf241";
                if (ViewModel.BatteryPower > 40)
                    return "\uf242";
                if (ViewModel.BatteryPower > 20)
                    return "\uf243";
                else
                    return "\uf244";
            }
        }
    }
}
