/*
 * Draws the summary row of a trip as three icon-and-value groups: duration, distance and parking
 * duration. The grid has one-unit rows above and below and one-unit columns between the groups,
 * each filled with a line in the primary colour. Values come from a TripItemSummaryViewModel taken
 * in OnBindingContextChanged. The view does not listen for property changes, so it shows new
 * numbers only when the binding context changes or the public UpdateValues is called again.
 */
using MvvmCross;
using TorriRen.Core.ViewModels.Tracker.Trips;
using System;
using Xamarin.Forms;

namespace TorriRen.UI.Pages.Tracker.Trips
{
    [MvvmCross.Preserve(AllMembers = true)]
    public class TripSummaryView : TripItemViewBase
    {
        /// <summary>
        /// UpdateValues rebuilds the spans of each label in full: a bold value followed by a
        /// smaller unit text from the view model's Resources.
        /// </summary>
        private readonly Label _labelDuration;
        private readonly Label _labelDistance;
        private readonly Label _labelParkingDuration;

        private TripItemSummaryViewModel ViewModel { get; set; }

        /// <summary>
        /// Columns 0, 3 and 6 hold the icons and columns 1, 4 and 7 the values. Columns 2 and 5 are
        /// one unit wide for the dividers, and the one-unit rows 0 and 2 carry lines across all
        /// eight columns.
        /// </summary>
        public TripSummaryView() : base()
        {
            //Default Values
            Padding = PaddingDefault;
            RowSpacing = SpacingSmall;
            ColumnSpacing = SpacingDefault;

            //Setting columns
            ColumnDefinitions = new ColumnDefinitionCollection
            {
                new ColumnDefinition{ Width=WidthColumnImage},
                new ColumnDefinition{ Width=GridLength.Star},
                new ColumnDefinition{ Width=1},
                new ColumnDefinition{ Width=WidthColumnImage},
                new ColumnDefinition{ Width=GridLength.Star},
                new ColumnDefinition{ Width=1},
                new ColumnDefinition{ Width=WidthColumnImage},
                new ColumnDefinition{ Width=GridLength.Star},
            };

            //Setting rows
            RowDefinitions = new RowDefinitionCollection
            {
                new RowDefinition { Height = 1 },
                new RowDefinition { Height = GridLength.Auto},
                new RowDefinition { Height = 1 }
            };

            //Linea superior
            Children.Add(new BoxView { Color = (Color)Application.Current.Resources["ColorPrimary"] }, 0, 8, 0, 1);

            //Linea inferior
            Children.Add(new BoxView { Color = (Color)Application.Current.Resources["ColorPrimary"] }, 0, 8, 2, 3);

            //Linea 1
            Children.Add(new BoxView { Color = (Color)Application.Current.Resources["ColorPrimary"] }, 2, 3, 1, 2);

            //Linea 2
            Children.Add(new BoxView { Color = (Color)Application.Current.Resources["ColorPrimary"] }, 5, 6, 1, 2);

            //Imagen de carretera
            var image = new Image { Source = "ic_road.png" };
            // Each icon sits in its own AbsoluteLayout, centred with an absolute size of
            // SizeImageSmall, so it stays centred in its grid cell at that size.
            AbsoluteLayout.SetLayoutFlags(image, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(image, new Rectangle(0.5, 0.5, SizeImageSmall, SizeImageSmall));
            Children.Add(new AbsoluteLayout { Children = { image } }, 0, 1);

            //Imagen de camino
            image = new Image { Source = "ic_path.png" };
            // The same local is reused for the next icon; each earlier image is already inside its
            // own AbsoluteLayout, so reassigning the variable does not move it.
            AbsoluteLayout.SetLayoutFlags(image, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(image, new Rectangle(0.5, 0.5, SizeImageSmall, SizeImageSmall));
            Children.Add(new AbsoluteLayout { Children = { image } }, 3, 1);

            //Imagen de parking
            image = new Image { Source = "ic_parking.png" };
            AbsoluteLayout.SetLayoutFlags(image, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(image, new Rectangle(0.5, 0.5, SizeImageSmall, SizeImageSmall));
            Children.Add(new AbsoluteLayout { Children = { image } }, 6, 1);

            //Duracion
            Children.Add(_labelDuration = new Label { VerticalTextAlignment = TextAlignment.Center, FormattedText = new FormattedString() }, 1, 1);

            //Distancia
            Children.Add(_labelDistance = new Label { VerticalTextAlignment = TextAlignment.Center, FormattedText = new FormattedString() }, 4, 1);

            //Duracion parking
            Children.Add(_labelParkingDuration = new Label { VerticalTextAlignment = TextAlignment.Center, FormattedText = new FormattedString() }, 7, 1);
            // Returns at once while no view model is set; values are filled when a binding context
            // arrives.
            UpdateValues();
        }

        protected override void OnBindingContextChanged()
        {
            // The cast throws for a context of another type; a null context leaves the labels as
            // they were.
            ViewModel = (TripItemSummaryViewModel)BindingContext;
            UpdateValues();
            base.OnBindingContextChanged();
        }

        /// <summary>
        /// Rebuilds all three labels from the current view model. A caller must invoke it after
        /// values change, because no PropertyChanged subscription exists here.
        /// </summary>
        public void UpdateValues()
        {
            //Si no existe el viewmodel, sale fuera
            if (ViewModel == null) return;

            // Each label is cleared before its spans are added, so repeated calls replace the text
            // instead of extending it.
            _labelDuration.FormattedText.Spans.Clear();
            // As in the stay row, the hours include whole days, so a 25 h 10 min drive shows 25
            // and 10.
            _labelDuration.FormattedText.Spans.Add(new Span { Text = ((int)ViewModel.Duration.TotalHours).ToString("00"), FontAttributes = FontAttributes.Bold, FontSize = FontDefault });
            _labelDuration.FormattedText.Spans.Add(new Span { Text = $" {ViewModel.Resources["TripsPageLabelHour"]} ", FontSize = FontSmall });
            _labelDuration.FormattedText.Spans.Add(new Span { Text = ViewModel.Duration.ToString("mm"), FontAttributes = FontAttributes.Bold, FontSize = FontDefault });
            _labelDuration.FormattedText.Spans.Add(new Span { Text = $" {ViewModel.Resources["TripsPageLabelMinutes"]}", FontSize = FontSmall });

            _labelDistance.FormattedText.Spans.Clear();
            // The number text comes from GetFormattedString and is followed by the kilometres unit
            // from Resources.
            _labelDistance.FormattedText.Spans.Add(new Span { Text = GetFormattedString(ViewModel.Distance), FontAttributes = FontAttributes.Bold, FontSize = FontDefault });
            _labelDistance.FormattedText.Spans.Add(new Span { Text = $" {ViewModel.Resources["TripsPageLabelKilometers"]}", FontSize = FontSmall });

            _labelParkingDuration.FormattedText.Spans.Clear();
            // Parking time follows the same pattern, so a stay of 1 day 3 h 7 min reads 27 hours
            // and 07 minutes.
            _labelParkingDuration.FormattedText.Spans.Add(new Span { Text = ((int)ViewModel.ParkingDuration.TotalHours).ToString("00"), FontAttributes = FontAttributes.Bold, FontSize = FontDefault });
            _labelParkingDuration.FormattedText.Spans.Add(new Span { Text = $" {ViewModel.Resources["TripsPageLabelHour"]} ", FontSize = FontSmall });
            _labelParkingDuration.FormattedText.Spans.Add(new Span { Text = ViewModel.ParkingDuration.ToString("mm"), FontAttributes = FontAttributes.Bold, FontSize = FontDefault });
            _labelParkingDuration.FormattedText.Spans.Add(new Span { Text = $" {ViewModel.Resources["TripsPageLabelMinutes"]}", FontSize = FontSmall });
        }
    }
}
