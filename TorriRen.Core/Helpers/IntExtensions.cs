/*
 * Formats integers with three fixed decimals and raises them to unsigned powers by repeated
 * squaring.
 */
using System.Globalization;

using MvvmCross;

namespace TorriRen.Core.Helpers
{
    [Preserve(AllMembers = true)]
    public static class IntExtensions
    {
        public static string ToHumanizedString(this int intValue)
        {
            return intValue.ToString($"0.000", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Binary exponentiation: 3.Pow(5) multiplies result by 3 and then by 81 (x squared twice)
        /// to reach 243. A pow of 0 returns 1, and the products use plain int arithmetic, so large
        /// results can overflow.
        /// </summary>
        public static int Pow(this int x, uint pow)
        {
            var result = 1;

            while (pow != 0)
            {
                if ((pow & 1) == 1)
                {
                    result *= x;
                }

                x *= x;
                pow >>= 1;
            }

            return result;
        }
    }
}
