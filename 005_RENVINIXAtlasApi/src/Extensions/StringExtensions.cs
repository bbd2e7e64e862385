using System;
using System.Globalization;
using System.Linq;

namespace RENVINIX.Atlas.Api.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// Case-aware substring test; a null source throws, and an empty toCheck always matches.
        /// </summary>
        public static bool Contains(this string source, string toCheck, StringComparison comparison)
        {
            return source.IndexOf(toCheck, comparison) >= 0;
        }

        public static string ConvertToTitleCase(this string source)
        {
            var textInfo = CultureInfo.CurrentCulture.TextInfo;
            // Lower-casing first makes all-capital words get title-cased too, since ToTitleCase
            // leaves all-capital words unchanged. For example, "LAP TIME" becomes "Lap Time".
            var sourceAll = source.ToLower();

            return textInfo.ToTitleCase(sourceAll);
        }

        public static string EscapeUnderscores(this string input)
        {
            // Each underscore is doubled, so "a_b" becomes "a__b".
            return input.Replace("_", "__");
        }

        /// <summary>
        /// Makes the first character of a string upper case.
        /// E.g. "pascalCase" becomes "PascalCase".
        /// </summary>
        public static string FirstCharToUpper(this string input)
        {
            // Throws on an empty string because First has no element; the upper-casing uses the
            // current culture.
            return input.First().ToString(CultureInfo.InvariantCulture).ToUpper() + input.Substring(1);
        }

        /// <summary>
        /// Checks that input string has been rounded as expected, then returns corrected result if required.
        /// </summary>
        /// <param name="input">The original string</param>
        /// <param name="unformattedVal">The string of the unformatted value</param>
        /// <param name="format">The input value's format</param>
        /// <returns>Original string if rounding was as expected; otherwise corrected result</returns>
        public static string RoundAsExpected(this string input, string unformattedVal, string format)
        {
            // Both strings are parsed with the invariant culture, so a comma decimal separator
            // will not parse as intended.
            decimal parsedInput;
            var isInputParsable = decimal.TryParse(input,
                                                   NumberStyles.Any,
                                                   CultureInfo.InvariantCulture,
                                                   out parsedInput);

            decimal parsedVal;
            var isUnformattedValParsable = decimal.TryParse(unformattedVal,
                                                            NumberStyles.Any,
                                                            CultureInfo.InvariantCulture,
                                                            out parsedVal);

            int decPlaces;
            string roundedVal = null;
            // A replacement happens only when both strings parse, the format is "F" or "f"
            // followed by a digit count, and the rounding differs. For example, input "2.67",
            // value "2.675" and format "F2" give "2.68".
            var requiresEvaluating = isInputParsable &&
                                     isUnformattedValParsable &&
                                     IsDecimalFormat(format, out decPlaces) &&
                                     !IsRoundedAsExpected(parsedInput, parsedVal, decPlaces, out roundedVal);

            // The replacement uses decimal.ToString with the current culture, so it need not match
            // the layout of the original input.
            if (requiresEvaluating) input = roundedVal;

            return input;
        }

        /// <summary>
        /// Removes the minus sign from -0.00 and -0 value and amounts.
        /// </summary>
        public static string FixMinusZeroString(this string input)
        {
            // For example, "-0.00" becomes "0.00" and "- 0" becomes " 0", because only the leading
            // sign character is removed.
            if (!string.IsNullOrEmpty(input) && IsMinusZeroString(input))
            {
                input = input.Remove(0, 1);
            }

            return input;
        }

        /// <summary>
        /// This will remove whitespace characters from a string.
        /// </summary>
        /// <param name="input">Input string.</param>
        /// <returns>String with whitespace removed.</returns>
        public static string RemoveWhitespace(this string input)
        {
            return new string(input.ToCharArray().Where(c => !char.IsWhiteSpace(c)).ToArray());
        }

        /// <summary>
        /// Replaces the first occurance of a string in another string.
        /// </summary>
        public static string ReplaceFirst(this string input, string search, string replace)
        {
            int pos = input.IndexOf(search, StringComparison.Ordinal);
            if (pos < 0)
            {
                // search string not present
                return input;
            }
            return input.Substring(0, pos) + replace + input.Substring(pos + search.Length);
        }

        /// <summary>
        /// Spaces are ignored when testing, so "- 0.0" also counts as minus zero.
        /// </summary>
        private static bool IsMinusZeroString(string checkString)
        {
            // Remove spaces from checkString if spaces are present.
            checkString = checkString.Replace(" ", "");

            if (checkString.StartsWith("-0", StringComparison.Ordinal))
            {
                if (checkString.Equals("-0"))
                {
                    return true;
                }

                if (checkString.StartsWith("-0.", StringComparison.Ordinal))
                {
                    // Any non-zero digit after the point, such as in "-0.01", keeps the sign.
                    return checkString.Substring(3).ToCharArray().ToList().All(c => c == '0');
                }

                return false;
            }

            return false;
        }

        private static bool IsRoundedAsExpected(decimal roundedValue, decimal unformattedValue,
                                                int decPlaces, out string expectedRoundedValString)
        {
            // Midpoints round away from zero, so 2.5 at zero places gives 3, where banker's
            // rounding would give 2.
            var expectedRoundedValue = Math.Round(unformattedValue, decPlaces, MidpointRounding.AwayFromZero);
            var isExpectedValue = Math.Abs(roundedValue - expectedRoundedValue) == 0;

            expectedRoundedValString = expectedRoundedValue.ToString();

            return isExpectedValue;
        }

        private static bool IsDecimalFormat(string format, out int decPlaces)
        {
            bool isDecimalFormat = false;
            decPlaces = 0;

            int parsedDecPlaces;

            // The "f" prefix check ignores case, so both "F3" and "f3" give 3 decimal places;
            // plain "F" has no count and is rejected.
            if (!string.IsNullOrEmpty(format) &&
                format.StartsWith("f", true, CultureInfo.InvariantCulture) &&
                int.TryParse(format.AsSpan(1), NumberStyles.Any, CultureInfo.InvariantCulture, out parsedDecPlaces))
            {
                decPlaces = parsedDecPlaces;
                isDecimalFormat = true;
            }

            return isDecimalFormat;
        }
    }
}
