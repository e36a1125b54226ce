using Xamarin.Forms;

namespace Seldenor.CheckBox.Core
{
    /// <summary>
    /// A tick box drawn by the platform renderer. IsToggled binds two-way by default, so a tap
    /// reaches the view model without a Mode.
    /// </summary>
    public class CheckBox : View
    {
        public static readonly BindableProperty IsToggledProperty =
            BindableProperty.Create(nameof(IsToggled), typeof(bool), typeof(CheckBox), false, BindingMode.TwoWay);

        public static readonly BindableProperty FillColorProperty =
            BindableProperty.Create(nameof(FillColor), typeof(Color), typeof(CheckBox), Color.Default);

        public static readonly BindableProperty TintColorProperty =
            BindableProperty.Create(nameof(TintColor), typeof(Color), typeof(CheckBox), Color.Default);

        public bool IsToggled
        {
            get { return (bool)GetValue(IsToggledProperty); }
            set { SetValue(IsToggledProperty, value); }
        }

        public Color FillColor
        {
            get { return (Color)GetValue(FillColorProperty); }
            set { SetValue(FillColorProperty, value); }
        }

        public Color TintColor
        {
            get { return (Color)GetValue(TintColorProperty); }
            set { SetValue(TintColorProperty, value); }
        }
    }
}
