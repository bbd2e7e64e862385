/*
 * Multiplies the bound value by a numeric binding parameter, and ConvertBack divides by it so that
 * a two-way binding returns the original number.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Converters;

[ValueConversion(typeof(double), typeof(double))]
public sealed class DoubleMultiplyConverter : IValueConverter
{
    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // Both operands are formatted invariantly and parsed as doubles, so boxed numbers and
        // numeric strings are accepted. A null or unparseable operand gives 0.0. For example, a
        // value of 3 and a parameter of "1.5" give 4.5.
        if (value != null &&
            parameter != null &&
            double.TryParse(string.Format(CultureInfo.InvariantCulture, "{0}", value), NumberStyles.Any, CultureInfo.InvariantCulture, out double doubleValue) &&
            double.TryParse(string.Format(CultureInfo.InvariantCulture, "{0}", parameter), NumberStyles.Any, CultureInfo.InvariantCulture, out double doubleParameter))
        {
            return doubleValue * doubleParameter;
        }

        return 0.0;
    }

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // A zero parameter returns 0.0, which avoids dividing by zero. A zero value also returns
        // 0.0, the same as the quotient would be.
        if (value != null &&
            parameter != null &&
            double.TryParse(string.Format(CultureInfo.InvariantCulture, "{0}", value), NumberStyles.Any, CultureInfo.InvariantCulture, out double doubleValue) &&
            double.TryParse(string.Format(CultureInfo.InvariantCulture, "{0}", parameter), NumberStyles.Any, CultureInfo.InvariantCulture, out double doubleParameter) &&
            !doubleParameter.Equals(0))
        {
            if (!doubleParameter.Equals(0) && !doubleValue.Equals(0))
            {
                // For example, 4.5 with a parameter of 1.5 gives back 3.
                return doubleValue / doubleParameter;
            }
        }

        return 0.0;
    }
}
