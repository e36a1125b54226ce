/*
 * Parses and formats decimals with the invariant culture, and tells whether a typed string is a
 * dot or a comma separator.
 */
using System.Globalization;

using MvvmCross;

namespace TorriRen.Core.Helpers
{
    [Preserve(AllMembers = true)]
    public static class DecimalExtensions
    {
        public static bool TryParse(string source, out decimal decimalValue)
        {
            // NumberStyles.Any with the invariant culture reads a comma as a thousands separator,
            // so "1,5" parses to 15.
            return decimal.TryParse(source, NumberStyles.Any, CultureInfo.InvariantCulture, out decimalValue);
        }

        public static string ToHumanizedString(this decimal decimalValue)
        {
            // Always three decimals: 2m gives "2.000".
            return decimalValue.ToString($"0.000", CultureInfo.InvariantCulture);
        }

        public static bool IsDecimalSeparator(string value)
        {
            return value == "." || value == ",";
        }
    }
}
