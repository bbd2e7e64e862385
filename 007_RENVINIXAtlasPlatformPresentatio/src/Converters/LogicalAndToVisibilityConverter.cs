/*
 * Shows an element only when every bound value is true. An unset value counts as false, and an
 * empty array gives Visible because All finds nothing to reject.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Converters;

public sealed class LogicalAndToVisibilityConverter : OneWayMultiValueConverterBase
{
    public override object? Convert(object?[] values, Type targetType, object? parameter, CultureInfo culture)
    {
        return values.All(value =>
            value != DependencyProperty.UnsetValue &&
            (bool)value!) ? Visibility.Visible : Visibility.Collapsed;
    }
}
