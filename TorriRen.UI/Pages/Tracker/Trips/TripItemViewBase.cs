/*
 * Shared Grid base for the trip list rows, holding the fixed sizes, spacings and font sizes that
 * the item views lay out with, plus one number formatter.
 */
using Xamarin.Forms;
using MvvmCross;
using System.Globalization;

namespace TorriRen.UI.Pages.Tracker.Trips
{
    [Preserve(AllMembers = true)]
    public abstract class TripItemViewBase : Grid
    {
        protected double PaddingDefault { get; } = 8;
        /// <summary>
        /// Has no initializer and is never assigned, so it reads 0; the same holds for
        /// SpacingSmall.
        /// </summary>
        protected double PaddingSmall { get; }

        protected double SpacingDefault { get; } = 2;
        protected double SpacingSmall { get; }

        protected double SizeImageSmall { get; } = 28;
        protected double SizeImageDefault { get; } = 40;

        protected double SizeColumnSmall { get; } = 4;
        protected double SizeColumnBig { get; } = 46;

        protected double HeightColumnImage { get; } = 42;
        protected double WidthColumnImage { get; } = 32;

        protected double FontSmall { get; } = 12;
        protected double FontDefault { get; } = 16;

        protected TripItemViewBase() { }

        /// <summary>
        /// Two decimals, a dot separator in any culture and no grouping, so 1234.5 gives 1234.50.
        /// </summary>
        protected string GetFormattedString(double value)
        {
            return value.ToString("0.00", CultureInfo.InvariantCulture);
        }
    }
}
