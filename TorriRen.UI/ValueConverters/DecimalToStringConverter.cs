/*
 * Formats a bound decimal with the ToHumanizedString helper. Any other value becomes an empty
 * string, including null, an int or a boxed double, and converting back always returns zero.
 */
using MvvmCross;
using TorriRen.Core.Helpers;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace TorriRen.UI.ValueConverters
{
    [Preserve(AllMembers = true)]
    public class DecimalToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is decimal decimalValue)
            {
                return decimalValue.ToHumanizedString();
            }
            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return decimal.Zero;
        }
    }
}
