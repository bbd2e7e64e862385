/*
 * Returns whether the bound int is below the parameter read through ToInt. A value that is not a
 * boxed int makes the unboxing cast throw.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Converters;

public sealed class LessThanToBooleanConverter :
    OneWayValueConverterBase
{
    public override object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        return (int)value! < parameter.ToInt();
    }
}
