/*
 * Shows an element when any bound value is true. Unset values are skipped, an empty array gives
 * Collapsed, and a set value that is not a bool makes the cast throw.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Converters;

public sealed class LogicalOrToVisibilityConverter : OneWayMultiValueConverterBase
{
    public override object? Convert(object?[] values, Type targetType, object? parameter, CultureInfo culture)
    {
        return values.Any(value =>
            value != DependencyProperty.UnsetValue &&
            (bool)value!) ? Visibility.Visible : Visibility.Collapsed;
    }
}
