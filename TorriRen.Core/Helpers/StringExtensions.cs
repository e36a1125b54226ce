/*
 * Adds string helpers for comparison-aware containment, a same-character test, matching a numeric
 * code against allowed values, and hard wrapping into fixed-width lines.
 */
using System;
using System.Text;

using MvvmCross;

namespace TorriRen.Core.Helpers
{
    [Preserve(AllMembers = true)]
    public static class StringExtensions
    {
        /// <summary>
        /// String.Contains overload that takes a StringComparison parameter.
        /// </summary>
        public static bool Contains(this string source, string toCheck, StringComparison comp)
        {
            // An empty toCheck gives IndexOf 0, so it counts as contained.
            return source.IndexOf(toCheck, comp) >= 0;
        }
        /// <summary>
        /// This method checks if every character in a string is the same char.
        /// </summary>
        /// <param name="input">Source string.</param>
        /// <param name="c">The char that might be found in string.</param>
        public static bool IsOnlyOneChar(this string input, char c)
        {
            // Empty input returns false, so a true result means at least one character, all equal
            // to c.
            if (input.Length == 0)
            {
                return false;
            }

            for (int n = 0; n < input.Length; n++)
            {
                if (input[n] != c)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// A numeric code passes if it equals an allowed value rounded down to its hundred, or
        /// falls in the same ten as that value. With 355 allowed, 300 and 350–359 pass, but 360
        /// does not.
        /// </summary>
        public static bool IsInAllowedRange(this string value, int[] allowedValues)
        {
            // Rounds down to a multiple of om for non-negative values: Crop(457, 10) is 450 and
            // Crop(457, 100) is 400.
            int Crop(int valueToCrop, int om) => valueToCrop - valueToCrop % om;

            if (allowedValues == null || allowedValues.Length == 0)
            {
                return false;
            }

            // A non-numeric value matches nothing and falls through to false.
            if (int.TryParse(value, out var code))
            {
                foreach (var allowedVal in allowedValues)
                {
                    if (code == Crop(allowedVal, 100))
                    {
                        return true;
                    }

                    if (Crop(code, 10) == Crop(allowedVal, 10))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Breaks text into lines of chunkSize characters joined by Environment.NewLine, with no
        /// trailing newline: "abcdefg" with size 3 gives "abc", "def" and "g" on three lines.
        /// </summary>
        public static string Split(this string text, int chunkSize)
        {
            if (text == null)
            {
                return null;
            }

            if (text == string.Empty)
            {
                return string.Empty;
            }
            if (text.Length <= chunkSize)
            {
                return text;
            }

            var builder = new StringBuilder();

            for (int i = 0; i < text.Length; i += chunkSize)
            {
                builder.Append(text.Substring(i, Math.Min(chunkSize, text.Length - i)));

                if (i + chunkSize < text.Length)
                {
                    builder.Append(Environment.NewLine);
                }
            }

            return builder.ToString();
        }
    }
}
