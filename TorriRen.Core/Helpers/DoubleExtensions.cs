/*
 * Parses and formats doubles with the invariant culture; unlike the decimal helper, Parse throws
 * on bad input instead of returning false.
 */
using System.Globalization;

using MvvmCross;

namespace TorriRen.Core.Helpers
{
    [Preserve(AllMembers = true)]
    public static class DoubleExtensions
    {
        public static double Parse(string source)
        {
            return double.Parse(source, NumberStyles.Any, CultureInfo.InvariantCulture);
        }

        public static string ToHumanizedString(this double doubleValue)
        {
            return doubleValue.ToString($"0.000", CultureInfo.InvariantCulture);
        }
    }
}
