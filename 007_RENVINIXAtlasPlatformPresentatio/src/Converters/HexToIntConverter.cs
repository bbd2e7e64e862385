/*
 * Parses hexadecimal text, with or without a "0x" prefix, into an int, and ConvertBack formats an
 * int as uppercase hex with that prefix.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Converters;

public class HexToIntConverter : IValueConverter
{
    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        _ = culture;
        _ = targetType;
        _ = parameter;

        // Null input and text that cannot be parsed both return UnsetValue so the binding falls
        // back.
        if (value == null)
        {
            return DependencyProperty.UnsetValue;
        }

        var strValue = value.ToString()!;

        if (strValue.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
        {
            strValue = strValue[2..];
        }

        // HexNumber reads the digits as a raw 32-bit pattern, so "1A" gives 26 and "FFFFFFFF"
        // gives -1.
        if (!int.TryParse(strValue, NumberStyles.HexNumber, null, out var intValue))
        {
            return DependencyProperty.UnsetValue;
        }

        return intValue;
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        _ = culture;
        _ = targetType;
        _ = parameter;

        // A value that is not an int is written as "0x0", and 26 is written as "0x1A".
        return "0x" + ((value is int val ? val : 0).ToString("X"));
    }
}
