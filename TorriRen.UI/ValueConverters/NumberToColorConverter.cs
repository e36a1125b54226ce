/*
 * Picks NegativeColor for a bound decimal, double or float below zero and DefaultColor otherwise.
 * Any other type, such as an int or null, gets DefaultColor, and converting back returns the
 * integer 0.
 */
using MvvmCross;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace TorriRen.UI.ValueConverters
{
    [Preserve(AllMembers = true)]
    public class NumberToColorConverter : IValueConverter
    {
        public Color NegativeColor { get; set; }
        public Color DefaultColor { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is decimal dec)
            {
                return dec < decimal.Zero ? NegativeColor : DefaultColor;
            }
            else if (value is double dou)
            {
                // A NaN double compares false with 0.0, so it gets DefaultColor, and so does
                // negative zero, which is not below zero.
                return dou < 0.0 ? NegativeColor : DefaultColor;
            }
            else if (value is float fl)
            {
                return fl < 0f ? NegativeColor : DefaultColor;
            }
            return DefaultColor;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return 0;
        }
    }
}
