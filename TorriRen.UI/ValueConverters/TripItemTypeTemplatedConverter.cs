using MvvmCross;
using TorriRen.Core.ViewModels.Tracker.Trips;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace TorriRen.UI.ValueConverters
{
    /// <summary>
    /// Generic templated converter to create inline value converter from trip item types to any type.
    /// To make it useable from xaml is is required to derive from it an override the generic type with a conrete value
    /// 
    /// Example:
    /// public class TextColorConerter : TripItemTypeTemplatedConverter<Color>{}
    /// 
    /// and in xaml
    /// 
    /// <converters:TextColorConerter x:Key="TextColorConerter" Driving="Red" Staying="Blue" />
    /// </summary>
    /// <typeparam name="T"></typeparam>
    [Preserve(AllMembers = true)]
    public class TripItemTypeTemplatedConverter<T> : IValueConverter
    {
        public T Driving { get; set; }
        public T Staying { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {

            // Direct unboxing, so a null value throws NullReferenceException and an unrelated
            // boxed type throws InvalidCastException.
            switch ((TripItemType)value)
            {
                case TripItemType.Driving:
                    return Driving;
                case TripItemType.Staying:
                    return Staying;
                default:
                    // Any other member throws instead of falling back, so every new TripItemType
                    // member needs its own case here.
                    throw new ArgumentException($"Trip {value} is not supported");
            }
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
