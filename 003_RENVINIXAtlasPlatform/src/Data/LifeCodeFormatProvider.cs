/*
 * Renders a numeric argument as a short code of letters and digits built from its low 32 bits,
 * which are split into a high and a low 16-bit word. When the high word's top bit is set, three
 * letters come from the high word's two bytes and the low word's high byte, followed by the low
 * word's low byte as two digits. Otherwise, two letters from the high word precede the low word
 * written as at least three digits.
 */
using RENVINIX.Atlas.Platform.Interfaces;
using RENVINIX.Atlas.Platform.ObjectPool;
using System;
using System.Globalization;
using System.Runtime.CompilerServices;


namespace RENVINIX.Atlas.Platform.Data
{
    internal class LifeCodeFormatProvider : ICustomFormatter, ILifeCodeFormatProvider
    {
        /// <summary>
        /// Added to a byte to make a letter, so 0 gives 'A' and 1 gives 'B'.
        /// </summary>
        private const short A = 65;

        private static readonly Type CustomFormatterInterfaceType = typeof(ICustomFormatter);

        public string Format(string format, object arg, IFormatProvider formatProvider)
        {
            if (arg == null)
            {
                return string.Empty;
            }

            // Values that do not unbox to a long are parsed as invariant doubles and truncated;
            // anything unparseable is returned as its own ToString.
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

            var low = longValue.LoWord();
            var high = longValue.HiWord();

            if ((high & 0x8000) == 0x8000)
            {
                // For example, 0x80010203 has high word 0x8001, which masks to 1 and gives "AB".
                // The low word's high byte 2 gives "C" and its low byte 3 gives "03", so the
                // result is "ABC03".
                high &= 0x7FFF;
                var highHighLifeCodeCharacter = (char)(high.HiByte() + A);
                var lowHighLifeCodeCharacter = (char)(high.LoByte() + A);
                var highLowLifeCodeCharacter = (char)(low.HiByte() + A);
                var lowLowLifeCodeCharacter = low.LoByte();

                var pooledStringBuilder = PooledStringBuilder.GetInstance();
                pooledStringBuilder.Builder.Append(highHighLifeCodeCharacter);
                pooledStringBuilder.Builder.Append(lowHighLifeCodeCharacter);
                pooledStringBuilder.Builder.Append(highLowLifeCodeCharacter);
                pooledStringBuilder.Builder.AppendFormat("{0:D2}", lowLowLifeCodeCharacter);

                return pooledStringBuilder.ToStringAndFree();
            }
            else
            {
                var lowLifeCodeCharacter = (char)(high.LoByte() + A);
                var highLifeCodeCharacter = (char)(high.HiByte() + A);

                var pooledStringBuilder = PooledStringBuilder.GetInstance();
                pooledStringBuilder.Builder.Append(highLifeCodeCharacter);
                pooledStringBuilder.Builder.Append(lowLifeCodeCharacter);
                // For example, 0x00010005 gives "AB" then "005", so the result is "AB005". D3 is a
                // minimum width, so larger low words print more digits.
                pooledStringBuilder.Builder.AppendFormat("{0:D3}", low);

                return pooledStringBuilder.ToStringAndFree();
            }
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
