/*
 * Turns a nesting level into a left margin of IndentSize units for each level, so level 3 gives a
 * left thickness of 30.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Converters;

public sealed class LevelToIndentConverter :
    OneWayValueConverterBase
{
    public const double IndentSize = 10.0;

    public override object Convert(object? o, Type type, object? parameter, CultureInfo culture)
    {
        return new Thickness((int)o! * IndentSize, 0.0, 0.0, 0.0);
    }
}
