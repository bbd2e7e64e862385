/*
 * Both Convert and ConvertBack compute the parameter divided by the bound value. Each returns 0.0
 * whenever either operand is null, cannot be parsed, or is zero.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Converters;

[ValueConversion(typeof(double), typeof(double))]
public sealed class DoubleDivideConverter : IValueConverter
{
    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // Both operands go through an invariant format-and-parse round trip. A zero parameter is
        // rejected in this condition, and a zero value is rejected below, so the method never
        // divides by zero.
        if (value != null &&
            parameter != null &&
            double.TryParse(string.Format(CultureInfo.InvariantCulture, "{0}", value), NumberStyles.Any, CultureInfo.InvariantCulture, out double doubleValue) &&
            double.TryParse(string.Format(CultureInfo.InvariantCulture, "{0}", parameter), NumberStyles.Any, CultureInfo.InvariantCulture, out double doubleParameter) &&
            !doubleParameter.Equals(0))
        {
            // A zero value gives 0.0 here, not infinity.
            if (!doubleParameter.Equals(0) && !doubleValue.Equals(0))
            {
                // For example, a value of 4 and a parameter of 10 give 10 / 4 = 2.5.
                return doubleParameter / doubleValue;
            }
        }

        return 0.0;
    }

    /// <summary>
    /// ConvertBack divides the parameter by the value, and gives 0.0 when the parameter or the value is zero.
    /// </summary>
    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value != null &&
            parameter != null &&
            double.TryParse(string.Format(CultureInfo.InvariantCulture, "{0}", value), NumberStyles.Any, CultureInfo.InvariantCulture, out double doubleValue) &&
            double.TryParse(string.Format(CultureInfo.InvariantCulture, "{0}", parameter), NumberStyles.Any, CultureInfo.InvariantCulture, out double doubleParameter) &&
            !doubleParameter.Equals(0))
        {
            return doubleValue.Equals(0) ? 0.0 : doubleParameter / doubleValue;
        }

        return 0.0;
    }
}
