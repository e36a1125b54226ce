/*
 * Draws one stay row of the trip timeline as a one-row grid: a selection bar, the item's time, a
 * parking marker on a vertical connector line, and a text block with the stay's duration and
 * details. OnBindingContextChanged reads the bound TripItemStayingViewModel, moves the
 * PropertyChanged subscription from the old model to the new one, and fills every part through
 * UpdateValues. Later changes to Details or IsSelected redraw only their own parts. Other
 * properties are read again only when the binding context changes or UpdateValues is called.
 */
using FFImageLoading.Forms;
using MvvmCross;
using TorriRen.Core.ViewModels.Tracker.Trips;
using TorriRen.UI.Pages.Tracker;
using System;
using System.ComponentModel;
using Xamarin.Forms;

namespace TorriRen.UI.Pages.Tracker.Trips
{
    [MvvmCross.Preserve(AllMembers = true)]
    public class TripStayingItemView : TripItemViewBase
    {
        /// <summary>
        /// Bar in column 0, shown only while the view model is selected; the time label is added
        /// after it and spans it, so the text draws over the bar.
        /// </summary>
        private readonly BoxView _boxViewSelection;
        private readonly Label _labelTime;
        private readonly Label _labelText;
        private readonly BoxView _boxViewLineTop;
        private readonly BoxView _boxViewLineBottom;
        private readonly CachedImage _image;

        /// <summary>
        /// Null until a binding context is set. UpdateValues checks for null, and the other update
        /// methods run only after that check or from the PropertyChanged handler, which is attached
        /// only to a non-null model.
        /// </summary>
        private TripItemStayingViewModel ViewModel { get; set; }

        /// <summary>
        /// Builds the layout only; the closing UpdateValues call returns at once while no view
        /// model is set, and values arrive through OnBindingContextChanged.
        /// </summary>
        public TripStayingItemView()
        {
            //Default Values
            Padding = PaddingSmall;
            RowSpacing = SpacingSmall;
            ColumnSpacing = SpacingSmall;

            //Setting columns
            ColumnDefinitions = new ColumnDefinitionCollection
            {
                new ColumnDefinition{Width = SizeColumnSmall },
                new ColumnDefinition{Width = SizeColumnBig},
                new ColumnDefinition{Width = WidthColumnImage},
                new ColumnDefinition{Width = GridLength.Star}
            };

            //Setting rows
            RowDefinitions = new RowDefinitionCollection
            {
                new RowDefinition {Height = GridLength.Auto },
            };

            //Childs
            Children.Add(_boxViewSelection = new BoxView { Color = (Color)Application.Current.Resources["ColorPrimary"] }, 0, 0);
            Children.Add(_labelTime = new Label { FontSize = FontDefault, FontAttributes = FontAttributes.Bold, VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment = TextAlignment.Center, TextColor = (Color)Application.Current.Resources["ColorTextPrimary"] }, 0, 2, 0, 1);
            Children.Add(_labelText = new Label { VerticalTextAlignment = TextAlignment.Center, FormattedText = new FormattedString() }, 3, 0);

            //Linea de stroke superior
            _boxViewLineTop = new BoxView { Color = (Color)Application.Current.Resources["ColorPrimary"] };

            //Linea de stroke inferior
            _boxViewLineBottom = new BoxView { Color = (Color)Application.Current.Resources["ColorPrimary"] };

            //Imagen de parking
            _image = new CachedImage { Source = "ic_parking.png", WidthRequest = SizeImageDefault, HeightRequest = SizeImageDefault };

            //All Absolute Layot
            AbsoluteLayout.SetLayoutFlags(_boxViewLineTop, AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.HeightProportional);
            AbsoluteLayout.SetLayoutFlags(_boxViewLineBottom, AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.HeightProportional);
            AbsoluteLayout.SetLayoutFlags(_image, AbsoluteLayoutFlags.PositionProportional);

            // An x of 0.5 centres each line, a y of 0 or 1 pins it to the top or bottom, a width
            // of 2 is absolute, and a height of 0.5 is half the layout, so the two halves meet at
            // the centre where the marker sits.
            AbsoluteLayout.SetLayoutBounds(_boxViewLineTop, new Rectangle(0.5, 0, 2, 0.5));
            AbsoluteLayout.SetLayoutBounds(_boxViewLineBottom, new Rectangle(0.5, 1, 2, 0.5));
            // The marker is centred with an absolute size of SizeImageSmall in both directions.
            AbsoluteLayout.SetLayoutBounds(_image, new Rectangle(0.5, 0.5, SizeImageSmall, SizeImageSmall));

            //Stop Image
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

            //Actualiza los valores
            UpdateValues();
        }

        /// <summary>
        /// The cast throws if the binding context is of another type; a null context leaves
        /// ViewModel null and the view unchanged.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            //Si existe un contexto anterior, desinscribe los eventos
            if (ViewModel != null)
            {
                // Detaching the old model first keeps it from driving this view after the context
                // is replaced.
                ViewModel.PropertyChanged -= ViewModel_PropertyChanged;
            }

            ViewModel = (TripItemStayingViewModel)BindingContext;
            UpdateValues();

            //Se vuelve a suscribir a los eventos
            if (ViewModel != null)
            {
                // Subscribing after UpdateValues means the full refresh is done before change
                // events can trigger partial ones.
                ViewModel.PropertyChanged += ViewModel_PropertyChanged;
            }
            base.OnBindingContextChanged();
        }

        /// <summary>
        /// Only Details and IsSelected are handled. A Details change also rereads Duration, but
        /// changes to Time or IsLast raise no redraw here.
        /// </summary>
        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(TripItemStayingViewModel.Details))
            {
                UpdateDetails();
            }
            else if (e.PropertyName == nameof(TripItemStayingViewModel.IsSelected))
            {
                UpdateSelectionStatus();
            }
        }

        private void UpdateSelectionStatus()
        {
            _boxViewSelection.IsVisible = ViewModel.IsSelected;
        }

        //Update details
        private void UpdateDetails()
        {
            // Clearing first keeps repeated calls from appending a second copy of the text.
            _labelText.FormattedText.Spans.Clear();
            // Leading icon glyph in the fontAwesome5 resource font, which is stored per platform
            // and cast to OnPlatform<string> before use.
            _labelText.FormattedText.Spans.Add(new Span { Text = "\uf017 ", FontFamily = (OnPlatform<string>)Application.Current.Resources["fontAwesome5"], TextColor = (Color)Application.Current.Resources["ColorAccent"], FontSize = FontSmall });
            // Whole hours and "mm" give two digits at least, with days counted in the hours. A stay
            // of 1 day 2 h 5 min reads 26 and 05.
            _labelText.FormattedText.Spans.Add(new Span { Text = ((int)ViewModel.Duration.TotalHours).ToString("00"), FontAttributes = FontAttributes.Bold, FontSize = FontDefault });
            _labelText.FormattedText.Spans.Add(new Span { Text = $" {ViewModel.Resources["TripsPageLabelHour"]} ", FontSize = FontSmall });
            // "mm" takes only the minutes component, 00 to 59, so it never repeats what the hour
            // span already counts.
            _labelText.FormattedText.Spans.Add(new Span { Text = ViewModel.Duration.ToString("mm"), FontAttributes = FontAttributes.Bold, FontSize = FontDefault });
            // The line break puts the details on a second line under the duration.
            _labelText.FormattedText.Spans.Add(new Span { Text = $" {ViewModel.Resources["TripsPageLabelMinutes"]}{Environment.NewLine}", FontSize = FontSmall });
            _labelText.FormattedText.Spans.Add(new Span { Text = ViewModel.Details, TextColor = (Color)Application.Current.Resources["ColorTextPrimaryLight"], FontSize = FontSmall });
        }

        public void UpdateValues()
        {
            //Si no existe el viewmodel, sale fuera
            if (ViewModel == null) return;

            UpdateSelectionStatus();

            // Hour without a leading zero and two-digit minutes, with the backslash making the
            // colon a literal, so 9 h 5 min shows 9:05.
            _labelTime.Text = ViewModel.Time.ToString(@"h\:mm");
            UpdateDetails();
            // The lower half of the line is hidden for the last item, so the line stops at that
            // stay's marker.
            _boxViewLineBottom.IsVisible = !ViewModel.IsLast;
        }
    }
}
