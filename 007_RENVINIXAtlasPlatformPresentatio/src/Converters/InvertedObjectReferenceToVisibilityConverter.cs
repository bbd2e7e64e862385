/*
 * Shows an element only while the bound value is null and collapses it otherwise, the reverse of
 * ObjectReferenceToVisibilityConverter.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Converters;

public sealed class InvertedObjectReferenceToVisibilityConverter :
    OneWayValueConverterBase
{
    public override object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        return value == null ? Visibility.Visible : Visibility.Collapsed;
    }
}
