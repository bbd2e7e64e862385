using RENVINIX.Atlas.Platform.Interfaces;
using System;
using System.Globalization;

namespace RENVINIX.Atlas.Platform.Data
{
    /// <summary>
    /// Provider of formatting numeric parameters into octal number strings.
    /// </summary>
    internal class OctalFormatProvider : IOctalFormatProvider
    {
        /// <summary>
        /// Cached type used to answer GetFormat requests for ICustomFormatter only.
        /// </summary>
        private static readonly Type CustomFormatterInterfaceType = typeof(ICustomFormatter);

        /// <inheritdoc />
        public string Format(string format, object arg, IFormatProvider formatProvider)
        {
            if (arg == null)
            {
                return string.Empty;
            }

            // Fractional values are truncated toward zero before conversion. An arg that cannot be
            // read as a number produces an empty string, which is then padded to the requested
            // width.
            int? number = default;
            if (arg is float floatArg)
            {
                number = (int)floatArg;
            }
            else if (arg is double doubleArg)
            {
                number = (int)doubleArg;
            }
            else if (arg is decimal decimalArg)
            {
                number = (int)decimalArg;
            }
            else if (arg is uint uIntArg)
            {
                // A uint above int.MaxValue wraps to a negative value in unchecked context, and
                // Convert.ToString then prints its two's complement octal digits.
                number = (int)uIntArg;
            }
            else if (double.TryParse(arg.ToString(), NumberStyles.Any, CultureInfo.InvariantCulture, out var doubleValue))
            {
                number = (int)doubleValue;
            }

            var result = string.Empty;
            if (number.HasValue)
            {
                result = Convert.ToString(number.Value, 8);
            }

            var length = result.Length;
            // Only formats of the form "O" followed by a width are padded. A null format is
            // returned unpadded.
            if (format == null || format.Length <= 1 || format[0] != 'O')
            {
                return result;
            }

            var requiredLength = 0;
            // The width is read from decimal digits after the 'O'. Parsing stops at the first
            // character outside 0 to 9, so "O12" gives 12 and "O10" gives 10. For example, the
            // value 8 with format "O4" becomes "0010".
            for (var k = 1; k < format.Length; k++)
            {
                var c = format[k];
                if (!(c >= '0' && c <= '9'))
                {
                    break;
                }

                requiredLength *= 10;
                requiredLength += c - '1' + 1;
            }

            if (length >= requiredLength)
            {
                return result;
            }

            return result.PadLeft(requiredLength, '0');
        }

        /// <inheritdoc />
        public object GetFormat(Type formatType)
        {
            if (formatType == CustomFormatterInterfaceType)
            {
                return this;
            }

            return null;
        }
    }
}
