/*
 * Type converter for the selected parameter properties view model that turns text into doubles and
 * shows doubles with their text lookup label. ConvertFrom returns 0.0 for null, returns blank
 * strings unchanged, and otherwise parses the whole string, or failing that its leading number,
 * using the invariant culture. ConvertTo, when it has a context, looks the number up in the
 * controller's TextConversion and renders "value-label"; in every other case it falls back to
 * DoubleConverter.
 */
using System;
using System.Text.RegularExpressions;
using System.ComponentModel;
using System.Globalization;
using RENVINIX.Atlas.Platform.Data.Parameters;
using RENVINIX.Atlas.Platform.Presentation.Wpf.ParameterProperties;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Converters
{
    public sealed class TextConversionConverter
        : DoubleConverter
    {
        #region DoubleConverter Overrides

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value == null)
            {
                return 0.0;
            }

            var strValue = value as string;

            if (string.IsNullOrWhiteSpace(strValue))
            {
                return value;
            }

            double test;

            if (double.TryParse(strValue, NumberStyles.Any, CultureInfo.InvariantCulture, out test))
            {
                return test;
            }

            // Lets formatted text round-trip: "3-Open" fails the full parse above, then the regex
            // takes the leading "3", which parses to 3.
            var regex = new Regex(@"^-?\d+(\.\d+)?");
            var match = regex.Match(strValue);

            if (!double.TryParse(match.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out test))
            {
                return value;
            }

            var instance = (SelectedParameterPropertiesViewModel)context.Instance;
            var conversion = instance.ParameterController.Conversion as TextConversion;

            if (conversion != null)
            {
                conversion.TextLookupValues.ContainsKey(test);
            }

            return test;
        }

        public override object ConvertTo(
            ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {

            if (context == null)
            {
                return value;
            }

            // With a TextConversion that maps 3 to "Open", the value 3 is rendered as "3-Open",
            // the form ConvertFrom accepts again.
            if (double.TryParse(value.ToString(), NumberStyles.Any, CultureInfo.InvariantCulture, out double test))
            {
                var instance = (SelectedParameterPropertiesViewModel)context.Instance;
                if (instance.ParameterController.Conversion is TextConversion conversion && conversion.TextLookupValues.TryGetValue(test, out string foundValue))
                {
                    return $"{test}-{foundValue}";
                }
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

        #endregion
    }
}
