/*
 * Adds a numeric binding parameter to the bound value, and ConvertBack subtracts it again so that
 * a two-way binding returns the original number.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Converters;

[ValueConversion(typeof(double), typeof(double))]
public sealed class DoubleAdditionConverter : IValueConverter
{
    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // Each operand is formatted with the invariant culture and then parsed back as a double,
        // so boxed numbers and numeric strings both work. A null or unparseable operand makes the
        // method return 0.0. For example, a value of 10 and a parameter of "2.5" give 12.5.
        if (value != null &&
            parameter != null &&
            double.TryParse(string.Format(CultureInfo.InvariantCulture, "{0}", value), NumberStyles.Any, CultureInfo.InvariantCulture, out double doubleValue) &&
            double.TryParse(string.Format(CultureInfo.InvariantCulture, "{0}", parameter), NumberStyles.Any, CultureInfo.InvariantCulture, out double doubleParameter))
        {
            return doubleValue + doubleParameter;
        }

        // A failed parse and a true sum of zero both come back as 0.0.
        return 0.0;
    }

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // Operands are parsed as in Convert; any failure gives 0.0, otherwise value minus
        // parameter.
        if (value != null &&
            parameter != null &&
            double.TryParse(string.Format(CultureInfo.InvariantCulture, "{0}", value), NumberStyles.Any, CultureInfo.InvariantCulture, out double doubleValue) &&
            double.TryParse(string.Format(CultureInfo.InvariantCulture, "{0}", parameter), NumberStyles.Any, CultureInfo.InvariantCulture, out double doubleParameter))
        {
            return doubleValue - doubleParameter;
        }

        return 0.0;
    }
}
