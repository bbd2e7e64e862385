/*
 * A TypeConverter that hands all of its work to a single WPF ColorConverter, reading colors from
 * strings and writing them back as text.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows.Media;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Converters;

/// <summary>
/// Supports long-form binding of colors, but supports bindings in xaml prior to 4.5.
/// </summary>
internal sealed class MediaColorToStringConverter : TypeConverter
{
    /// <summary>
    /// Every call on this converter reuses this one ColorConverter instance.
    /// </summary>
    readonly ColorConverter converter = new();

    public override bool CanConvertFrom(ITypeDescriptorContext? context, Type sourceType)
    {
        return converter.CanConvertFrom(context, sourceType);
    }

    public override bool CanConvertTo(ITypeDescriptorContext? context, Type destinationType)
    {
        return converter.CanConvertTo(context, destinationType);
    }

    public override object? ConvertFrom(ITypeDescriptorContext? context, CultureInfo? culture, object? value)
    {
        return (Color)converter.ConvertFrom(context, culture, value)!;
    }

    public override object? ConvertTo(ITypeDescriptorContext? context, CultureInfo? culture, object? value, Type destinationType)
    {
        // ConvertTo ignores destinationType and always returns ColorConverter's string form of the
        // value.
        return converter.ConvertToString(context, culture, (value as Color?) ?? value);
    }
}
