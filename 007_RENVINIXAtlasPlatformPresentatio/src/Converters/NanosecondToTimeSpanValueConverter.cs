using System;
using System.Globalization;
using System.Windows.Data;
using RENVINIX.Atlas.Api.Extensions;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Converters;

/// <summary>
/// The NanosecondToTimeSpanValueConverter is used to convert a DataValue in a TimeSpan for dealing with Nanoseconds more easily in WPF UI.
/// <para />
/// long is our default data type and there is no support for TimeSpan in the DataValue
/// <para />
/// We understand that there is improved loss of precision with the TimeSpan derivation described below and it is known and in ok.
/// </summary>
public sealed class NanosecondToTimeSpanValueConverter :
    IValueConverter
{
    /// <summary>
    /// Null passes through in both directions; any other type fails the cast.
    /// </summary>
    public object? Convert(
        object? value,
        Type targetType,
        object? parameter,
        CultureInfo culture)
    {
        long? long_ = (long?)value;
        return long_?.ToTimeSpan();
    }

    public object? ConvertBack(
        object? value,
        Type targetType,
        object? parameter,
        CultureInfo culture)
    {
        TimeSpan? timeSpan = (TimeSpan?)value;
        return timeSpan?.ToNanoseconds();
    }
}
