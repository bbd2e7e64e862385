/*
 * Passes the bound number through only when it is strictly greater than the numeric parameter, and
 * otherwise returns null.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Converters;

/// <summary>
/// Converts a double into matching double if value is greater than given parameter.
/// </summary>
[ValueConversion(typeof(double), typeof(double))]
public sealed class DoubleValueIsGreaterThanConverter : OneWayValueConverterBase
{
    public override object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // Both operands are parsed invariantly as doubles, and null or unparseable input also
        // gives null. The result is always a boxed double, so a value of 12 with a parameter of 10
        // returns 12.0, while 10 with 10 returns null because the comparison is strict.
        if (value != null &&
            parameter != null &&
            double.TryParse(string.Format(CultureInfo.InvariantCulture, "{0}", value), NumberStyles.Any, CultureInfo.InvariantCulture, out double doubleValue) &&
            double.TryParse(string.Format(CultureInfo.InvariantCulture, "{0}", parameter), NumberStyles.Any, CultureInfo.InvariantCulture, out double parameterValue) &&
            doubleValue > parameterValue)
        {
            return doubleValue;
        }

        return null;
    }
}
