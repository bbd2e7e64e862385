/*
 * Shows a nanosecond count as hh:mm:ss.fff text through the ToTimeSpan extension, and parses such
 * text back into nanoseconds.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using RENVINIX.Atlas.Api.Extensions;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Converters;

public sealed class NanosecondToStringValueConverter :
    IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        long? long_ = (long?)value;
        if (!long_.HasValue)
        {
            return null;
        }

        // The hh specifier holds only the hours part, so a span of one day or more loses its days
        // in this text.
        return long_.Value.ToTimeSpan().ToString(@"hh\:mm\:ss\.fff");
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // Text that does not match the exact pattern returns an empty string instead of a number.
        if (!TimeSpan.TryParseExact((string)value!, @"hh\:mm\:ss\.fff", culture, out var timeSpan))
        {
            return string.Empty;
        }

        return timeSpan.ToNanoseconds();
    }
}
