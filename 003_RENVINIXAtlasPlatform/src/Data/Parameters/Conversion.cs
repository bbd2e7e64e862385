/*
 * Copies the name, format string, units, text flag, default value and both value arrays out of a
 * conversion adapter once, in the constructor. Later changes to the adapter's properties are not
 * seen. The arrays are held by reference, exactly as the adapter returned them.
 */
using System.Diagnostics;
using RENVINIX.Atlas.Api.Data.Parameters;
using RENVINIX.Atlas.Platform.Interfaces.Data.Adapters;

namespace RENVINIX.Atlas.Platform.Data.Parameters
{
    [DebuggerDisplay("Conversion: {Name}")]
    class Conversion : IConversion
    {
        public Conversion(IConversionAdapter conversionAdapter)
        {
            Name = conversionAdapter.Name;
            FormatString = conversionAdapter.FormatString;
            Units = conversionAdapter.Units;
            IsTextConversion = conversionAdapter.IsTextConversion;
            DefaultValue = conversionAdapter.DefaultValue;
            StringValues = conversionAdapter.StringValues;
            Values = conversionAdapter.Values;
        }


        /// <summary>
        /// Values, StringValues, DefaultValue and IsTextConversion stay publicly settable. The
        /// format string, name and units are fixed once the constructor has run.
        /// </summary>
        public double[] Values { get; set; }
        public string[] StringValues { get; set; }
        public string DefaultValue { get; set; }
        public bool IsTextConversion { get; set; }
        public string FormatString { get; private set; }
        public string Name { get; private set; }
        public string Units { get; private set; }
    }
}
