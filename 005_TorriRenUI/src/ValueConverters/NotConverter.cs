using MvvmCross;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace TorriRen.UI.ValueConverters
{
    /// <summary>
    /// Negates a bool in both directions; anything that is not true counts as false.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class NotConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool b && b);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool b && b);
        }
    }
}
