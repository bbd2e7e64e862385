/*
 * Subtracts a numeric binding parameter from the bound value, and ConvertBack adds it back so that
 * a two-way binding round-trips.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Converters;

[ValueConversion(typeof(double), typeof(double))]
public sealed class DoubleSubtractionConverter : IValueConverter
{
    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // Each operand is formatted with the invariant culture and parsed as a double, so boxed
        // numbers and strings such as "5" both work. A null or unparseable operand returns 0.0.
        // For example, a value of 20 and a parameter of 5 give 15.
        if (value != null &&
            parameter != null &&
            double.TryParse(string.Format(CultureInfo.InvariantCulture, "{0}", value), NumberStyles.Any, CultureInfo.InvariantCulture, out double doubleValue) &&
            double.TryParse(string.Format(CultureInfo.InvariantCulture, "{0}", parameter), NumberStyles.Any, CultureInfo.InvariantCulture, out double doubleParameter))
        {
            return doubleValue - doubleParameter;
        }

        return 0.0;
    }

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // A null or unparseable operand gives 0.0.
        if (value != null &&
            parameter != null &&
            double.TryParse(string.Format(CultureInfo.InvariantCulture, "{0}", value), NumberStyles.Any, CultureInfo.InvariantCulture, out double doubleValue) &&
            double.TryParse(string.Format(CultureInfo.InvariantCulture, "{0}", parameter), NumberStyles.Any, CultureInfo.InvariantCulture, out double doubleParameter))
        {
            // Adding the parameter undoes Convert, so 15 with a parameter of 5 gives back 20.
            return doubleValue + doubleParameter;
        }

        return 0.0;
    }
}
