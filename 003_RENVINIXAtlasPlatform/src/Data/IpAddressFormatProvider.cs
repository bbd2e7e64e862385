using RENVINIX.Atlas.Platform.Interfaces;
using System;
using System.Globalization;
using System.Net;
using System.Runtime.CompilerServices;

namespace RENVINIX.Atlas.Platform.Data
{
    /// <summary>
    /// Shows a 32-bit integer as a dotted IPv4 address with its most significant byte first.
    /// </summary>
    internal class IpAddressFormatProvider : ICustomFormatter, IIpAddressFormatProvider
    {
        private static readonly Type CustomFormatterInterfaceType = typeof(ICustomFormatter);

        public string Format(string format, object arg, IFormatProvider formatProvider)
        {
            if (arg == null)
            {
                return string.Empty;
            }

            // Non-integral input is parsed and truncated. Text that is not a number is returned as
            // it stands.
            if (!arg.TryUnboxToLong(false, out var longValue))
            {
                if (double.TryParse(arg.ToString(), NumberStyles.Any, CultureInfo.InvariantCulture, out var number))
                {
                    longValue = (long)number;
                }
                else
                {
                    return arg.ToString();
                }
            }

            // Shift both parts of the IP into order (so that reading left to right gives the digits in the correct order
            // when they are separated by a dot) whilst keeping them as components
            byte tmpHigh16LowByte = (byte)(longValue >> 24);
            byte tmpHigh16HighByte = (byte)(longValue >> 16);
            byte tmpLow16LowByte = (byte)(longValue >> 8);
            byte tmpLow16HighByte = (byte)(longValue);

            // Use the above and a bitmask to combine the parts in Least Significant Order (so that individually
            // reading the bytes gives them in the correct order)
            return new IPAddress(0xFFFFFFFFL & ((tmpLow16HighByte << 24) | (tmpLow16LowByte << 16) | (tmpHigh16HighByte << 8) | tmpHigh16LowByte)).ToString();
        }

        /// <inheritdoc />
        public object GetFormat(Type formatType)
        {
            // Returns itself only when asked for ICustomFormatter.
            if (formatType == CustomFormatterInterfaceType)
            {
                return this;
            }

            return null;
        }
    }
}
