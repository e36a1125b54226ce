/*
 * Lets code call a value converter directly, passing null target type, parameter and culture and
 * casting the result to T.
 */
using MvvmCross;
using System;
using System.Text;
using Xamarin.Forms;

namespace TorriRen.UI.ValueConverters
{
    [Preserve(AllMembers = true)]
    public static class ValueConverterExtensions
    {
        public static T SimpleConvert<T>(this IValueConverter converter, object value)
        {
            return (T)converter.Convert(value, null, null, null);
        }
    }
}
