/*
 * Resolves a display format name or a printf-style string to an IDataValueConversion. TryConvert
 * checks blank input first, which maps to the "String" entry. Next it looks for an exact key in
 * the WellKnownConversions table, and then tries each converter in turn; the injected C-style
 * converter is the only one. The table's keys double as the public SupportedConversions list.
 */
using System.Collections.Generic;
using RENVINIX.Atlas.Platform.Data;
using RENVINIX.Atlas.Platform.Interfaces;

namespace RENVINIX.Atlas.Platform
{
    //http://msdn.microsoft.com/en-us/library/7shab278.aspx
    //http://msdn.microsoft.com/en-us/library/td0z4ak3.aspx
    internal sealed class FormatStringConverter : IFormatStringConverter
    {
        public FormatStringConverter(ICStyleStringFormatConverter cStyleFormatStringConverterService)
        {
            // TrySpecificConversion tries these in array order and stops at the first success.
            converters = new IFormatStringConverter[]
            {
                cStyleFormatStringConverterService
            };
        }

        public bool TryConvert(string format, out IDataValueConversion dataValueConversion)
        {
            bool success;
            // Null, empty and whitespace-only formats all get the plain String conversion instead
            // of failing.
            if (string.IsNullOrWhiteSpace(format))
            {
                dataValueConversion = WellKnownConversions["String"];
                success = true;
            }
            else if (WellKnownConversions.TryGetValue(format, out dataValueConversion))
            {
                // Keys match exactly and case-sensitively, so "hex" or " Hex" fall through to the
                // C-style converter.
                success = true;
            }
            else
            {
                success = TrySpecificConversion(format, out dataValueConversion);
            }

            return success;
        }

        private bool TrySpecificConversion(string format, out IDataValueConversion dataValueConversion)
        {
            foreach (var converter in converters)
            {
                if (converter.TryConvert(format, out dataValueConversion))
                {
                    return true;
                }
            }

            // Reached when every converter declined; the out value is set to null along with the
            // false result.
            dataValueConversion = null;
            return false;
        }

        /// <summary>
        /// Static and shared by all instances. "Hex" uses HexFormat, which gives eight upper-case
        /// digits after a literal 0x, while "Binary" and "Octal" use the B and O specifiers with a
        /// Float transform.
        /// </summary>
        private static readonly Dictionary<string, IDataValueConversion> WellKnownConversions = new Dictionary<string, IDataValueConversion>
        {
            { "0", DataValueConversion.Create("{0:0}", IntDataValueTransform.Instance) },
            { "0.0", DataValueConversion.Create("{0:0.0}", TransformInputType.Float) },
            { "0.00", DataValueConversion.Create("{0:0.00}", TransformInputType.Float) },
            { "0.000", DataValueConversion.Create("{0:0.000}", TransformInputType.Float) },
            { "0.00 x 10e", DataValueConversion.Create("{0:E10}", TransformInputType.Float) },
            { "Hex", DataValueConversion.Create(HexFormat, TransformInputType.Float) },
            { "Char", DataValueConversion.Create("{0}", CharDataValueTransform.Instance) },
            { "String", DataValueConversion.Create("{0}", TransformInputType.String) },
            { "Binary", DataValueConversion.Create(BinaryFormat, TransformInputType.Float) },
            { "Octal", DataValueConversion.Create(OctalFormat, TransformInputType.Float) }
        };

        /// <summary>
        /// Keys is a view over the table rather than a copy.
        /// </summary>
        public static IEnumerable<string> SupportedConversions { get; } = WellKnownConversions.Keys;

        public const string ZeroDecimalPlacesFormat = "{0:0}";
        public const string OneDecimalPlaceFormat = "{0:0.0}";
        public const string TwoDecimalPlacesFormat = "{0:0.00}";
        public const string ThreeDecimalPlacesFormat = "{0:0.000}";
        public const string ExponentFormat = "{0:E10}";
        public const string HexFormat = "0x{0:X8}";
        public const string OctalFormat = "{0:O}";
        public const string BinaryFormat = "{0:B}";

        private readonly IEnumerable<IFormatStringConverter> converters;
    }
}
