using MvvmCross;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace TorriRen.UI.ValueConverters
{
    /// <summary>
    /// Generic templated converter to create inline value converter from booleans to any type.
    /// To make it useable from xaml is is required to derive from it an override the generic type with a conrete value
    /// 
    /// Example:
    /// public class TextColorConerter : BooleanTemplatedConverter<Color>{}
    /// 
    /// and in xaml
    /// 
    /// <converters:TextColorConerter x:Key="TextColorConerter" True="Black" False="White" />
    /// </summary>
    /// <typeparam name="T"></typeparam>
    [Preserve(AllMembers = true)]
    public class BooleanTemplatedConverter<T> : IValueConverter
    {
        public T True { get; set; }
        public T False { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a boxed true yields True; false, null and non-bool values all yield False.
            if(value is bool boolValue && boolValue)
            {
                return True;
            }
            return False;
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
