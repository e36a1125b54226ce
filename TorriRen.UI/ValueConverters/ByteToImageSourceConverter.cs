/*
 * Turns a byte array bound from a view model into a Xamarin.Forms image source. Any other value,
 * including null, yields null, and converting back always yields null.
 */
using MvvmCross;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace TorriRen.UI.ValueConverters
{
    [Preserve(AllMembers = true)]
    public class ByteToImageSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var bytes = value as byte[];
            if (bytes != null)
            {
                // The factory opens a fresh MemoryStream over the captured array on each call, so
                // the source can be read more than once.
                return ImageSource.FromStream(() => new System.IO.MemoryStream(bytes));
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
