/*
 * Shows an element when the bound value, read through ToInt, is greater than the parameter read
 * the same way. A null value or a null parameter collapses the element.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Converters;

public sealed class GreaterThanToVisibilityConverter :
    OneWayValueConverterBase
{
    public override object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        return value != null && parameter != null && value.ToInt() > parameter.ToInt() ? Visibility.Visible : Visibility.Collapsed;
    }
}
