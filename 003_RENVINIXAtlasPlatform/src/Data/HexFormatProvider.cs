/*
 * Formats a numeric argument as an integer with a caller-given format string, such as hexadecimal.
 * GetFormat returns this instance when asked for ICustomFormatter. Format truncates the argument
 * to a long and applies the format in invariant culture.
 */
using RENVINIX.Atlas.Platform.Interfaces;
using RENVINIX.Atlas.Platform.ObjectPool;
using System;
using System.Globalization;
using System.Runtime.CompilerServices;

namespace RENVINIX.Atlas.Platform.Data
{
    internal class HexFormatProvider : ICustomFormatter, IHexFormatProvider
    {
        private static readonly Type CustomFormatterInterfaceType = typeof(ICustomFormatter);

        public string Format(string format, object arg, IFormatProvider formatProvider)
        {
            if (arg == null)
            {
                return string.Empty;
            }

            // Float, double and decimal inputs truncate toward zero, and uint widens. Anything
            // else must parse as an invariant double, so both "255.9" and 255.9f become 255.
            long? value = null;

            if (arg is float)
            {
                value = (long)(float)arg;
            }
            else if (arg is double)
            {
                value = (long)(double)arg;
            }
            else if (arg is decimal)
            {
                value = (long)(decimal)arg;
            }
            else if (arg is uint)
            {
                value = (uint)arg;
            }
            else if (double.TryParse(arg.ToString(), NumberStyles.Any, CultureInfo.InvariantCulture, out var number))
            {
                value = (long)number;
            }

            if (!value.HasValue)
            {
                // Unparseable input yields null, not the empty string returned for a null
                // argument.
                return null;
            }

            // With format "X", a value of 255 renders as "FF".
            return string.Format(CultureInfo.InvariantCulture, "{0:" + format + "}", value);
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
