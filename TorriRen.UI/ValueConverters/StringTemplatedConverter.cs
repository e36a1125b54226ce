using MvvmCross;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace TorriRen.UI.ValueConverters
{
    /// <summary>
    /// Generic templated converter to create inline value converter from strings to any type.
    /// To make it useable from xaml is is required to derive from it an override the generic type with a conrete value
    /// 
    /// Example:
    /// public class TextColorConerter : StringTemplatedConverter<Color>{}
    /// 
    /// and in xaml
    /// 
    /// <converters:TextColorConerter x:Key="TextColorConerter" EmptyString="Transparent" NotEmptyString="White" />
    /// </summary>
    /// <typeparam name="T"></typeparam>
    [Preserve(AllMembers = true)]
    public class StringTemplatedConverter<T> : IValueConverter
    {
        public T EmptyString { get; set; }
        public T NotEmptyString { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null, empty and non-string values all map to EmptyString. A string of only spaces
            // counts as not empty.
            if(value is string sval && !string.IsNullOrEmpty(sval))
            {
                return NotEmptyString;
            }
            return EmptyString;
        }

        /// <summary>
        /// One-way only; ConvertBack always returns null.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
