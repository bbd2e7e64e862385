/*
 * Turns a color string such as "#FF0000" into a SolidColorBrush by using WPF's ColorConverter, and
 * returns null for a null value.
 */
using System;
using System.Globalization;
using System.Windows.Media;
using System.Windows.Data;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Converters;

public sealed class HexCodeToSolidBrushConverter :
    OneWayValueConverterBase
{
    public override object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // A value that is not a string makes this cast throw, and an unrecognised color string
        // makes ConvertFromString throw.
        var hexCode = (string?)value;
        if (hexCode != null)
        {
            return new SolidColorBrush((Color)ColorConverter.ConvertFromString(hexCode));
        }
        return null;
    }
}
