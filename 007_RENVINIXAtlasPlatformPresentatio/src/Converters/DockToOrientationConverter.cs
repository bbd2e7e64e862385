/*
 * Maps a Dock value to an Orientation: Top and Bottom give Horizontal, while Left, Right and a
 * null value give Vertical.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Converters;

public sealed class DockToOrientationConverter :
    OneWayValueConverterBase
{
    public override object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        Orientation result = Orientation.Vertical;
        if (value != null)
        {
            // A non-null value of any type other than Dock makes this cast throw.
            Dock dock = (Dock)value;
            if (dock == Dock.Top || dock == Dock.Bottom)
            {
                result = Orientation.Horizontal;
            }
        }

        return result;
    }
}
