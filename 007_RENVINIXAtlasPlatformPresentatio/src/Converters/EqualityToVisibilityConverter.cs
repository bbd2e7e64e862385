/*
 * Shows an element only when object.Equals finds the bound value equal to the parameter, so two
 * nulls match but a boxed 1 and the string "1" do not.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Converters;

public sealed class EqualityToVisibilityConverter :
    OneWayValueConverterBase
{
    public override object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        return object.Equals(value, parameter) ? Visibility.Visible : Visibility.Collapsed;
    }
}
