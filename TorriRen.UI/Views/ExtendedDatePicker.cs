using MvvmCross;
using Xamarin.Forms;

namespace TorriRen.UI.Views
{
    /// <summary>
    /// A date picker that can draw an underline like the app's entries.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class ExtendedDatePicker : DatePicker
    {
        public static readonly BindableProperty HasUnderlineProperty =
            BindableProperty.Create(nameof(HasUnderline), typeof(bool), typeof(ExtendedDatePicker), false);

        public bool HasUnderline
        {
            get { return (bool)GetValue(HasUnderlineProperty); }
            set { SetValue(HasUnderlineProperty, value); }
        }
    }
}
