/*
 * Turns a printf-style format string into an IDataValueConversion, which pairs a .NET composite
 * format string for argument 0 with the transform that prepares the value. TryConvert first looks
 * for two custom tokens, then runs the printf regex. It passes the first match to
 * GetConversionProperties, which collects flags, width, precision and specifier into a
 * ConversionProperties, and then dispatches on the specifier to a builder for that family. Each
 * builder writes into a pooled StringBuilder and returns it with ToStringAndFree. When the match
 * covers only part of the input, the built format replaces the matched text, so the literal text
 * around it is kept.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using RENVINIX.Atlas.Platform.Data;
using RENVINIX.Atlas.Platform.Interfaces;
using RENVINIX.Atlas.Platform.ObjectPool;

namespace RENVINIX.Atlas.Platform
{
    internal sealed class CStyleStringFormatConverter : ICStyleStringFormatConverter, IFormatStringConverter
    {
        /// <summary>
        /// Group 1 is an optional positional index ending in '$', group 2 the flag characters,
        /// group 3 the width, group 4 the precision after '.', group 5 an h or l length modifier,
        /// and group 6 the conversion character. GetConversionProperties reads only groups 2, 3, 4
        /// and 6.
        /// </summary>
        private readonly Regex printFRegex = new Regex("\\%(\\d*\\$)?([\\'\\#\\-\\+ ]*)(\\d*)(?:\\.(\\d+))?([hl])?([dioxXucsfeEgGpn%])", RegexOptions.Compiled);

        private const string IPAddressFormatString = "%qIP";
        private const string LifeCodeFormatString = "%qLId";
        // See http://msdn.microsoft.com/en-us/library/td0z4ak3.aspx
        private const string PrintFPattern = "\\%(\\d*\\$)?([\\'\\#\\-\\+ ]*)(\\d*)(?:\\.(\\d+))?([hl])?([dioxXucsfeEgGpn%])";

        public bool TryConvert(string format, out IDataValueConversion dataValueConversion)
        {
            // The custom tokens win over any printf specifier and are found anywhere in the input,
            // ignoring case. The whole format is then replaced, so any text around "%qIP" is
            // dropped.
            if (format.IndexOf(IPAddressFormatString, StringComparison.OrdinalIgnoreCase) >= 0)
            {
                dataValueConversion = DataValueConversion.Create("{0:IP}", IntDataValueTransform.Instance);
                return true;
            }

            // This is checked only after the IP token, so an input that contains both gets the IP
            // conversion.
            if (format.IndexOf(LifeCodeFormatString, StringComparison.OrdinalIgnoreCase) >= 0)
            {
                dataValueConversion = DataValueConversion.Create("{0:LI}", IntDataValueTransform.Instance);
                return true;
            }

            Match match;
            try
            {
                match = printFRegex.Match(format);
            }
            catch (ArgumentOutOfRangeException)
            {
                match = null;
            }

            // Only a null match stops here. A failed match carries on with specifier '\0', which
            // the switch sends to default, so it also ends with false.
            if (match == null)
            {
                dataValueConversion = null;
                return false;
            }

            var properties = GetConversionProperties(match);
            // Width and precision matter only for the float, scientific, octal and hex families;
            // d, i, u, c, s and p map to fixed formats. "%%" and any other character leave the
            // conversion null.
            switch (properties.FormatSpecifier)
            {
                case 'd':
                case 'i':
                case 'u':
                    dataValueConversion = DataValueConversion.Create("{0}", IntDataValueTransform.Instance);
                    break;
                case 'f':
                case 'G':
                case 'g':
                case 'n':
                    // g, G and n are all rendered as fixed-point, never as general or grouped
                    // numbers.
                    dataValueConversion = FormatNumber(properties);
                    break;
                case 'e':
                case 'E':
                    dataValueConversion = FormatScientificNotation(properties);
                    break;
                case 'o':
                    dataValueConversion = FormatOct(properties);
                    break;
                case 'x':
                case 'X':
                    dataValueConversion = FormatHex(properties);
                    break;
                case 'c':
                    dataValueConversion = DataValueConversion.Create("{0}", CharDataValueTransform.Instance);
                    break;
                case 's':
                    dataValueConversion = DataValueConversion.Create("{0}", TransformInputType.String);
                    break;
                case 'p':
                    dataValueConversion = DataValueConversion.Create("{0:x}", TransformInputType.Integer);
                    break;
                default:
                    dataValueConversion = null;
                    break;
            }

            // Regex.Match finds only the first specifier, so in "T=%5.1f C" the match "%5.1f"
            // (index 2, length 5) becomes "T={0,5:f1} C", and any later specifier stays as
            // written. A match that spans the whole input keeps the builder's format unchanged.
            if (dataValueConversion != null && match.Groups[0].Length > 0 && match.Groups[0].Length < format.Length)
            {
                // We've been told to match a format substring. Replace that with our conversion format.
                var buffer = PooledStringBuilder.GetInstance();
                buffer.Builder.Append(format);
                buffer.Builder.Remove(match.Groups[0].Index, match.Groups[0].Length);
                buffer.Builder.Insert(match.Groups[0].Index, dataValueConversion.Format);
                // The transform is carried over; only the format string is rebuilt.
                dataValueConversion = DataValueConversion.Create(buffer.ToStringAndFree(), dataValueConversion.Transform);
            }

            return dataValueConversion != null;
        }

        /// <summary>
        /// Builds a hex format from the width and flags. "%#08x" gives "0x{0:x8}", where the digit
        /// count after x does the zero padding, and "%-8X" gives "{0,-8:X}", left-aligned in eight
        /// spaces.
        /// </summary>
        private static DataValueConversion FormatHex(ConversionProperties properties)
        {
            var buffer = PooledStringBuilder.GetInstance();
            var hexSpecifier = properties.FormatSpecifier;
            // The prefix is literal text outside the braces, and its case follows the specifier.
            if (properties.Alternate)
            {
                buffer.Builder.Append(hexSpecifier == 'x' ? "0x" : "0X");
            }

            // PaddingCharacter is '0' only when the width began with 0 and no '-' flag was given,
            // so FieldLength is always set on this path.
            if (properties.PaddingCharacter == '0')
            {
                buffer.Builder.Append("{0:");
                buffer.Builder.Append(hexSpecifier);
                buffer.Builder.Append(properties.FieldLength);
                buffer.Builder.Append('}');
            }
            else
            {
                buffer.Builder.Append("{0");
                // Int32.MinValue means no width was given, and then no alignment component is
                // written.
                if (properties.FieldLength != Int32.MinValue)
                {
                    buffer.Builder.Append(',');
                    if (properties.Left2Right)
                    {
                        buffer.Builder.Append('-');
                    }
                    buffer.Builder.Append(properties.FieldLength);
                }
                buffer.Builder.Append(':');
                buffer.Builder.Append(hexSpecifier);
                buffer.Builder.Append('}');
            }

            return DataValueConversion.Create(buffer.ToStringAndFree(), TransformInputType.Integer);
        }

        /// <summary>
        /// Builds a fixed-point format for f, g, G and n and pairs it with a Float pass-through
        /// transform.
        /// </summary>
        private static DataValueConversion FormatNumber(ConversionProperties properties)
        {
            var buffer = PooledStringBuilder.GetInstance();
            buffer.Builder.Append("{0");
            var hasOverrideFieldLen = properties.FieldLength != Int32.MinValue;

            //https://en.wikipedia.org/wiki/Printf_format_string#:~:text=See%20also-,Additional%20explanations,-%5Bedit%5D

            if (hasOverrideFieldLen && properties.PaddingCharacter == '0')
            {
                // Zero padding is done with a custom format built by
                // BuildCustomFixedPointFormatString rather than an alignment component, because
                // .NET alignment pads only with spaces.
                buffer.Builder.Append(':');
                var customFormatStringFieldLen = properties.FieldLength;
                // A precision above zero takes the decimal point and that many places out of the
                // width. For "%08.2f" the length passed on is max(8 - 2 - 1, 1) = 5, and the floor
                // of 1 keeps it positive when the precision fills the width.
                var hasOverridePrecision = (properties.FieldPrecision != Int32.MinValue) && properties.FieldPrecision > 0;

                if (hasOverridePrecision)
                {
                    //If custom format string includes precision specified, need to subtract that to fit in the maximal number of digits
                    customFormatStringFieldLen = Math.Max(customFormatStringFieldLen - properties.FieldPrecision - 1, 1);
                }

                var precision = hasOverridePrecision ? properties.FieldPrecision : 0;
                StringBuilderExtensions.BuildCustomFixedPointFormatString(buffer.Builder, customFormatStringFieldLen, precision);
                // The negative section is added only for a width above zero; "%0f" has width 0 and
                // gets just the positive section.
                if (properties.FieldLength > 0)
                {
                    buffer.Builder.Append(';');
                    // An explicit negative section in a .NET custom format shows no minus sign of
                    // its own. The current UI culture's sign is therefore written literally and
                    // its length taken off the width: with "-" and "%08.2f" this gives max(8 - 1,
                    // 1) = 7, then 7 - 2 - 1 = 4.
                    var negativeSign = CultureInfo.CurrentUICulture.NumberFormat.NegativeSign;
                    customFormatStringFieldLen = Math.Max(properties.FieldLength - negativeSign.Length, 1);
                    if (hasOverridePrecision)
                    {
                        customFormatStringFieldLen = Math.Max(customFormatStringFieldLen - properties.FieldPrecision - 1, 1);
                    }

                    buffer.Builder.Append(negativeSign);
                    precision = hasOverridePrecision ? properties.FieldPrecision : 0;
                    StringBuilderExtensions.BuildCustomFixedPointFormatString(buffer.Builder, customFormatStringFieldLen, precision);
                }
            }
            else
            {
                // Without zero padding, a width becomes a space-padded alignment, so "%-10.3f"
                // gives "{0,-10:f3}".
                if (hasOverrideFieldLen && properties.PaddingCharacter == ' ')
                {
                    buffer.Builder.Append(',');
                    if (properties.Left2Right)
                    {
                        buffer.Builder.Append('-');
                    }
                    buffer.Builder.Append(properties.FieldLength);
                }

                buffer.Builder.Append(":f");
                // Int32.MinValue means no precision was given, and then "f0" is written.
                if (properties.FieldPrecision == Int32.MinValue)
                {
                    buffer.Builder.Append('0');
                }
                else
                {
                    buffer.Builder.Append(properties.FieldPrecision);
                }
            }

            buffer.Builder.Append('}');

            return DataValueConversion.Create(buffer.ToStringAndFree(), PassThroughDataValueTransformProvider.GetInstanceFor(TransformInputType.Float));
        }

        /// <summary>
        /// "%#o" gives "0{0:O}", with the leading 0 written as literal text. "%06o" gives "{0:O6}"
        /// and "%-6o" gives "{0,-6:O}". The value goes through a Float transform.
        /// </summary>
        private static DataValueConversion FormatOct(ConversionProperties properties)
        {
            var buffer = PooledStringBuilder.GetInstance();
            if (properties.Alternate) 
            {
                buffer.Builder.Append('0');
            }

            if (properties.PaddingCharacter == '0')
            {
                buffer.Builder.Append("{0:O");
                buffer.Builder.Append(properties.FieldLength);
                buffer.Builder.Append("}");
            }
            else
            {
                buffer.Builder.Append("{0");
                if (properties.FieldLength != Int32.MinValue)
                {
                    buffer.Builder.Append(',');
                    if (properties.Left2Right)
                    {
                        buffer.Builder.Append('-');
                    }
                    buffer.Builder.Append(properties.FieldLength);
                }
                buffer.Builder.Append(":O}");
            }
            return DataValueConversion.Create(buffer.ToStringAndFree(), TransformInputType.Float);
        }

        /// <summary>
        /// Precision becomes the exponent digit count and field length the alignment: "%10.3e"
        /// gives "{0,10:e3}".
        /// </summary>
        private static DataValueConversion FormatScientificNotation(ConversionProperties properties)
        {
            var buffer = PooledStringBuilder.GetInstance();
            var exponentSpecifier = properties.FormatSpecifier;
            buffer.Builder.Append("{0");
            // The width becomes an alignment as in the other builders. "%-12E" gives "{0,-12:E6}"
            // because GetConversionProperties defaults the precision to 6.
            if (properties.FieldLength != Int32.MinValue)
            {
                buffer.Builder.Append(',');
                if (properties.Left2Right)
                {
                    buffer.Builder.Append('-');
                }
                buffer.Builder.Append(properties.FieldLength);
            }
            buffer.Builder.Append(':');
            // The specifier's case is kept, so e gives a lower-case exponent letter and E an
            // upper-case one.
            buffer.Builder.Append(exponentSpecifier);
            if (properties.FieldPrecision != Int32.MinValue)
            {
                buffer.Builder.Append(properties.FieldPrecision);
            }
            buffer.Builder.Append('}');
            return DataValueConversion.Create(buffer.ToStringAndFree(), TransformInputType.Float);
        }

        /// <summary>
        /// Reads the flags, width, precision and conversion character from the regex groups into a
        /// new ConversionProperties. The '+', space and quote flags, the positional index and the
        /// length modifier are matched but have no effect on the result.
        /// </summary>
        private static ConversionProperties GetConversionProperties(Match match)
        {
            var properties = new ConversionProperties();
            if (match.Groups.Count > 1 && match.Groups[2].Value.Length > 0)
            {
                var flags = match.Groups[2].Value;
                properties.Alternate = flags.IndexOf('#') >= 0;
                properties.Left2Right = flags.IndexOf('-') >= 0;
            }

            if (match.Groups.Count > 2 && match.Groups[3].Value.Length > 0)
            {
                // A width with a leading 0 turns on zero padding: "08" gives FieldLength 8 with
                // zero padding, while "8" gives FieldLength 8 alone. A width too large for Int32
                // makes Convert.ToInt32 throw, and TryConvert does not catch that.
                properties.FieldLength = Convert.ToInt32(match.Groups[3].Value);
                properties.ZeroPadding = match.Groups[3].Value[0] == '0';
            }

            if (properties.ZeroPadding)
            {
                properties.PaddingCharacter = '0';
            }

            // The '-' flag overrides zero padding, so "%-08x" is left-aligned with spaces, as in
            // printf.
            if (properties.Left2Right && properties.ZeroPadding)
            {
                properties.PaddingCharacter = ' ';
            }

            if (match.Groups.Count > 3 && match.Groups[4].Value.Length > 0)
            {
                properties.FieldPrecision = Convert.ToInt32(match.Groups[4].Value);
            }

            if (match.Groups.Count > 5 && match.Groups[6].Value.Length > 0)
            {
                properties.FormatSpecifier = match.Groups[6].Value[0];
            }

            // With no precision given, every specifier except s, c, o, x and X gets the printf
            // default of 6. So "%f" becomes "{0:f6}" and "%e" becomes "{0:e6}".
            if (properties.FieldPrecision == Int32.MinValue && properties.FormatSpecifier != 's' && properties.FormatSpecifier != 'c' && properties.FormatSpecifier != 'o'
                && Char.ToUpper(properties.FormatSpecifier) != 'X')
            {
                properties.FieldPrecision = 6;
            }

            return properties;
        }

        /// <summary>
        /// Mutable bag filled by GetConversionProperties. Int32.MinValue in FieldLength or
        /// FieldPrecision marks a value the format did not give, and PaddingCharacter starts as a
        /// space.
        /// </summary>
        private sealed class ConversionProperties
        {
            public ConversionProperties()
            {
                FieldLength = Int32.MinValue;
                FieldPrecision = Int32.MinValue;
                FormatSpecifier = '\0';
                PaddingCharacter = ' ';
            }

            public bool Alternate
            {
                get;
                set;
            }

            public int FieldLength
            {
                get;
                set;
            }

            public int FieldPrecision
            {
                get;
                set;
            }

            public char FormatSpecifier
            {
                get;
                set;
            }

            /// <summary>
            /// Set by the '-' flag; the builders turn it into a negative alignment, which
            /// left-justifies the output.
            /// </summary>
            public bool Left2Right
            {
                get;
                set;
            }

            public char PaddingCharacter
            {
                get;
                set;
            }

            /// <summary>
            /// True when the width text starts with '0'. PaddingCharacter holds the padding
            /// actually used once the '-' flag has been taken into account.
            /// </summary>
            public bool ZeroPadding
            {
                get;
                set;
            }
        }
    }
}
