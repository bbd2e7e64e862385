/*
 * Takes a one-time snapshot of a conversion at construction. Name, units and format string are
 * copied for every conversion; the default text and the paired numeric and string value tables are
 * copied only for a text conversion. For any other kind, IsTextConversion is false and
 * DefaultValue, Values and StringValues stay null, so consumers should check IsTextConversion
 * first.
 */
using System.Diagnostics.CodeAnalysis;
using RENVINIX.Atlas.Platform.Interfaces.Data.Adapters;
using SqlRaceConversionBase = MESL.SqlRace.Domain.ConversionBase;
using SqlRaceTextConversion = MESL.SqlRace.Domain.TextConversion;

namespace RENVINIX.Atlas.Platform.Data.Adapters
{
    [ExcludeFromCodeCoverage]
    internal sealed class ConversionAdapter :
        IConversionAdapter
    {
        public ConversionAdapter(SqlRaceConversionBase conversion)
        {
            this.SyncWithConversion(conversion);
        }

        public string DefaultValue { get; private set; }

        public string FormatString { get; private set; }

        public bool IsTextConversion { get; private set; }

        public string Name { get; private set; }

        public string[] StringValues { get; private set; }

        public string Units { get; private set; }

        public double[] Values { get; private set; }

        private void SyncWithConversion(SqlRaceConversionBase conversion)
        {
            this.Name = conversion.Name;
            this.Units = conversion.Units;
            this.FormatString = conversion.FormatString;

            // The match is on the runtime type, so subclasses of TextConversion also take the
            // first case.
            switch (conversion)
            {
                case SqlRaceTextConversion textConversion:
                    this.IsTextConversion = true;
                    this.DefaultValue = textConversion.DefaultValue;
                    this.Values = textConversion.Values;
                    this.StringValues = textConversion.StringValues;
                    break;

                default:
                    this.IsTextConversion = false;
                    break;
            }
        }
    }
}
