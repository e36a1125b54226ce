/*
 * Shows a trip's runtime as a grid row: an icon, then bold hour and minute figures with localized
 * unit labels, framed by one-unit lines above, below and between columns. The constructor builds
 * the layout once and keeps a reference to the label. When the binding context changes, the view
 * model is captured and UpdateValues rebuilds the label's spans from its Runtime and Resources.
 * UpdateValues does nothing until a view model is set, so the constructor's call has no effect on
 * a new view.
 */
namespace TorriRen.UI.Pages.Tracker.Trips
{
   using TorriRen.Core.ViewModels.Tracker.Trips;

   using Xamarin.Forms;

   [MvvmCross.Preserve(AllMembers = true)]
   public class TripRuntimeSummaryItemView : TripItemViewBase
   {
      /// <summary>
      /// Its FormattedText is created once in the constructor; afterwards only its spans are
      /// replaced.
      /// </summary>
      private readonly Label _labelRuntime;

      private TripItemRuntimeSummaryViewModel ViewModel { get; set; }

      public TripRuntimeSummaryItemView()
      {
         this.Padding = PaddingDefault;
         this.RowSpacing = SpacingSmall;
         this.ColumnSpacing = SpacingDefault;

         // Five columns: icon, text, a one-unit divider, then a second icon and text pair. Only
         // the first pair is filled here.
         this.ColumnDefinitions = new ColumnDefinitionCollection
                                      {
                                         new ColumnDefinition
                                         {
                                            Width = WidthColumnImage
                                         },
                                         new ColumnDefinition
                                         {
                                            Width = GridLength.Star
                                         },
                                         new ColumnDefinition
                                         {
                                            Width = 1
                                         },
                                         new ColumnDefinition
                                         {
                                            Width = WidthColumnImage
                                         },
                                         new ColumnDefinition
                                         {
                                            Width = GridLength.Star
                                         },
                                      };
         // The one-unit top and bottom rows hold the horizontal lines, and the middle row sizes to
         // the label.
         this.RowDefinitions = new RowDefinitionCollection
                                  {
                                     new RowDefinition
                                     {
                                        Height = 1
                                     },
                                     new RowDefinition
                                     {
                                        Height = GridLength.Auto
                                     },
                                     new RowDefinition
                                     {
                                        Height = 1
                                     },
                                  };

         // The span arguments are left, right, top and bottom, with exclusive ends. This line
         // covers all five columns of row 0, the next covers row 2, and the third is the vertical
         // divider in column 2 of the middle row.
         this.Children.Add(new BoxView { Color = (Color)Application.Current.Resources["ColorPrimary"] }, 0, 5, 0, 1);
         this.Children.Add(new BoxView { Color = (Color)Application.Current.Resources["ColorPrimary"] }, 0, 5, 2, 3);
         this.Children.Add(new BoxView { Color = (Color)Application.Current.Resources["ColorPrimary"] }, 2, 3, 1, 2);

         var imageRuntime = new Image
         {
             Source = "ic_runtime.png"

         };
         AbsoluteLayout.SetLayoutFlags(imageRuntime, AbsoluteLayoutFlags.PositionProportional);
         // The proportional position 0.5,0.5 centers the icon in its cell, while its width and
         // height stay absolute at SizeImageSmall.
         AbsoluteLayout.SetLayoutBounds(imageRuntime, new Rectangle(0.5,0.5, SizeImageSmall, SizeImageSmall));
         this.Children.Add(new AbsoluteLayout { Children = { imageRuntime } }, 0, 1);

         this.Children.Add(_labelRuntime = new Label { VerticalTextAlignment = TextAlignment.Center, FormattedText = new FormattedString() }, 1, 1);

         UpdateValues();
      }

      protected override void OnBindingContextChanged()
      {
          // A binding context of another type throws here. A null context leaves ViewModel null,
          // so UpdateValues returns early.
          ViewModel = (TripItemRuntimeSummaryViewModel)this.BindingContext;

         UpdateValues();
         base.OnBindingContextChanged();
      }

      public void UpdateValues()
      {
         if (this.ViewModel == null)
         {
            return;
         }

         // Clearing first keeps repeated calls from appending a second set of spans.
         _labelRuntime.FormattedText.Spans.Clear();
         // Whole hours and "mm" are each zero-padded to two digits, for example 1 h 5 min gives
         // "01" and "05", and 25 h gives "25".
         _labelRuntime.FormattedText.Spans.Add(new Span { Text = ((int)this.ViewModel.Runtime.TotalHours).ToString("00"), FontAttributes = FontAttributes.Bold, FontSize = FontDefault });
         _labelRuntime.FormattedText.Spans.Add(new Span { Text = " " + this.ViewModel.Resources["TripsPageLabelHour"] + " ", FontSize = FontSmall });
         // "mm" is the TimeSpan minutes component (0 to 59), while the hours come from TotalHours
         // truncated. So 90 minutes gives "01" and "30".
         _labelRuntime.FormattedText.Spans.Add(new Span { Text = this.ViewModel.Runtime.ToString("mm"), FontAttributes = FontAttributes.Bold, FontSize = FontDefault });
         _labelRuntime.FormattedText.Spans.Add(new Span { Text = " " + this.ViewModel.Resources["TripsPageLabelMinutes"], FontSize = FontSmall });
      }
   }
}
