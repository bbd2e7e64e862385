/*
 * Provides WPF binding converters that turn presentation values (Atlas colours and alignments,
 * booleans, colour names and media colours) into brushes, WPF alignments, visibility values and
 * hex strings. The brush converters read the binding parameter as a boolean that controls
 * freezing: a missing or unparseable parameter means freeze, and only a parameter parsing to false
 * leaves the brush unfrozen. The alignment converters map by enum member name and fall back to
 * Left or Top. Converters that derive from MarkupExtension return themselves from ProvideValue, so
 * XAML can create them inline without a resource.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

using RENVINIX.Atlas.Api.Core;
using RENVINIX.Atlas.Api.Presentation.Displays;

using Binding = System.Windows.Data.Binding;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Converters;

/// <summary>
/// Builds a brush from an AtlasColor, or from its contrast shade at a chosen opacity when
/// UseComplementaryTextColor is set.
/// </summary>
public sealed class AtlasColorToSolidColorBrushConverter : OneWayValueConverterBase
{
    public bool UseComplementaryTextColor { get; set; }
    /// <summary>
    /// Scaled into the alpha byte of the contrast shade. 1 gives 255, and 0.5 gives 127 because the
    /// cast truncates 127.5.
    /// </summary>
    public double ComplementaryTextColorOpacity { get; set; } = 1;
        
    public override object Convert(Object? value, Type? targetType, Object? parameter, System.Globalization.CultureInfo? culture)
    {
        // A null or non-AtlasColor value falls back to AtlasColor.Default instead of throwing.
        var atlasColor = value as AtlasColor? ?? AtlasColor.Default;

        // Null parameter gives true. "false" parses, so it gives false. "abc" fails to parse, so
        // it gives true.
        var freeze = (parameter == null || !Boolean.TryParse(parameter.ToString(), out var doFreeze)) || doFreeze;

        if (UseComplementaryTextColor)
        {
            atlasColor = atlasColor.GetContrastShade();
            // Keeps the contrast shade's RGB and replaces only its alpha with the scaled opacity.
            atlasColor = new AtlasColor((byte)(ComplementaryTextColorOpacity * 255), atlasColor.R, atlasColor.G, atlasColor.B);
        }

        return atlasColor.ToSolidColorBrush(freeze);
    }
}

public sealed class AtlasHorizontalAlignmentToHorizontalAlignmentConverter : OneWayValueConverterBase
{
    /// <summary>
    /// Maps by member name: the Atlas value's name is parsed as a WPF HorizontalAlignment. A
    /// non-Atlas value, or a name with no WPF counterpart, yields Left.
    /// </summary>
    public override object Convert(Object? value, Type? targetType, Object? parameter, System.Globalization.CultureInfo? culture) =>
        value is AtlasHorizontalAlignment alignment && Enum.TryParse(alignment.ToString(), out HorizontalAlignment winAlignment) ? 
            winAlignment : HorizontalAlignment.Left;
}

public sealed class AtlasVerticalAlignmentToVerticalAlignmentConverter : OneWayValueConverterBase
{
    /// <summary>
    /// Same name-based mapping for vertical alignment, with Top as the fallback.
    /// </summary>
    public override object Convert(Object? value, Type? targetType, Object? parameter, System.Globalization.CultureInfo? culture) =>
        value is AtlasVerticalAlignment alignment && Enum.TryParse(alignment.ToString(), out VerticalAlignment winAlignment) ? 
            winAlignment : VerticalAlignment.Top;
}

public sealed class AtlasHorizontalAlignmentToTextAlignmentConverter : OneWayValueConverterBase
{
    /// <summary>
    /// Parses the Atlas horizontal name as a TextAlignment, so only names that TextAlignment shares
    /// map, and every other value gives Left.
    /// </summary>
    public override object Convert(Object? value, Type? targetType, Object? parameter, System.Globalization.CultureInfo? culture) =>
        value is AtlasHorizontalAlignment alignment && 
        Enum.TryParse(alignment.ToString(), out TextAlignment textAlignment) ? 
            textAlignment : TextAlignment.Left;
}

/// <summary>
/// Converts a Boolean value to a given color, based on the parameter to this converter.
/// </summary>
public sealed class BooleanToColorConverter : DependencyObject, IValueConverter
{
    /// <summary>
    /// Gets or sets the color if false.
    /// </summary>
    /// <value>The color if false.</value>
    public Brush ColorIfFalse
    {
        get => (Brush)GetValue(ColorIfFalseProperty);
        set => SetValue(ColorIfFalseProperty, value);
    }

    /// <summary>
    /// Gets or sets the color if true.
    /// </summary>
    /// <value>The color if true.</value>
    public Brush ColorIfTrue
    {
        get => (Brush) GetValue(ColorIfTrueProperty);
        set => SetValue(ColorIfTrueProperty, value);
    }

    /// <summary>
    /// Registered as dependency properties on a DependencyObject so the brushes can be set through
    /// bindings. Both default to null, so an unset side returns null.
    /// </summary>
    public static readonly DependencyProperty ColorIfFalseProperty = 
        DependencyProperty.Register("ColorIfFalse", typeof(Brush), typeof(BooleanToColorConverter), new PropertyMetadata((Brush?) null));

    public static readonly DependencyProperty ColorIfTrueProperty = 
        DependencyProperty.Register("ColorIfTrue", typeof(Brush), typeof(BooleanToColorConverter), new PropertyMetadata((Brush?) null));

    /// <summary>
    /// Converts the specified value.
    /// </summary>
    /// <param name="value">The value.</param>
    /// <param name="targetType">Type of the target.</param>
    /// <param name="parameter">The parameter.</param>
    /// <param name="culture">The culture.</param>
    public object Convert(object value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
    {
        // The value must be a boxed bool: the unboxing cast throws on null or any other type.
        if ((bool)value)
        {
            return ColorIfTrue;
        }

        return ColorIfFalse;
    }

    public object ConvertBack(object value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}

/// <summary>
/// Converts a <see cref="bool"/> value to a <see cref="Visibility"/>.
/// </summary>
/// 
/// <remarks>
/// If the value is assgined to true the conversion is <see cref="Visibility.Visible"/> and
/// <see cref="Visibility.Hidden"/> for false.
/// </remarks>
public sealed class CanExpandConverter : IValueConverter
{
    /// <param name="o">Parent converter value.</param>
    public object Convert(object o, Type type, object? parameter, System.Globalization.CultureInfo culture)
    {
        // Hidden keeps the element's layout space, unlike Collapsed. The value must be a boxed
        // bool.
        if ((bool)o)
            return Visibility.Visible;
        return Visibility.Hidden;
    }

    public object ConvertBack(object o, Type type, object? parameter, System.Globalization.CultureInfo culture) => throw new NotSupportedException();
}

/// <summary>
/// Converts a string that is a color name to a representative solid color brush.
/// </summary>
public sealed class ColorNameToSolidColorBrushConverter : MarkupExtension, IValueConverter
{
    public object Convert(object value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
    {
        SolidColorBrush result;
            
        try
        {
            // BrushConverter accepts names such as "Red" or hex text. Any failure, including a
            // null or non-string value or a non-solid brush, is caught and gives black.
            result = (SolidColorBrush)new BrushConverter().ConvertFromString((string)value);
        }
        catch
        {
            result = new SolidColorBrush(Colors.Black);
        }

        var freeze = (parameter == null || !Boolean.TryParse(parameter.ToString(), out var doFreeze)) || doFreeze;
        if (freeze)
        {
            // A frozen brush is immutable and can be shared across threads.
            result.Freeze();
        }

        return result;
    }

    public object ConvertBack(object value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
    {
        // Returns the brush's Color rather than a name. A null brush gives a default Color.
        return ((SolidColorBrush?) value)?.Color ?? new Color();
    }

    /// <summary>
    /// Returning this lets the converter be written inline in XAML as a markup extension.
    /// </summary>
    public override object ProvideValue(IServiceProvider serviceProvider)
    {
        return this;
    }
}

/// <summary>
/// Converts a <see cref="System.Windows.Media.Color"/> to its hex code value.
/// </summary>
public sealed class ColorToHexCodeConverter : OneWayValueConverterBase
{
    public override object Convert(Object? value, Type? targetType, Object? parameter, System.Globalization.CultureInfo? culture)
    {
        // Alpha is kept unless the parameter parses to true. A missing or unparseable parameter
        // keeps alpha.
        var omitAlpha = (parameter != null && Boolean.TryParse(parameter.ToString(), out var doOmit)) && doOmit;

        // Null is treated as a default media Color, so it formats instead of throwing.
        if (value == null)
            value = new Color();
            
        // An empty string is treated as a default AtlasColor. Any other string reaches the
        // exception below.
        if (value is String && (String) value == String.Empty)
            value = new AtlasColor();

        if (value is AtlasColor color)
        {
            // A=255, R=16, G=32, B=48 gives "#FF102030", or "#102030" when alpha is omitted.
            return omitAlpha ? $"#{color.R:X2}{color.G:X2}{color.B:X2}" : $"#{color.A:X2}{color.R:X2}{color.G:X2}{color.B:X2}";
        }
        else if (value is Color winColor)
        {
            return omitAlpha ? $"#{winColor.R:X2}{winColor.G:X2}{winColor.B:X2}" : $"#{winColor.A:X2}{winColor.R:X2}{winColor.G:X2}{winColor.B:X2}";
        }

        throw new ArgumentException("Expected a Color value passed for conversion");
    }
        
    public override object ProvideValue(IServiceProvider serviceProvider)
    {
        return this;
    }
}

/// <summary>
/// Media Color counterpart of the Atlas brush converter, with a ConvertBack for two-way bindings.
/// </summary>
public sealed class ColorToSolidBrushConverter : MarkupExtension, IValueConverter
{
    public bool UseComplementaryTextColor { get; set; }
    public double ComplementaryTextColorOpacity { get; set; } = 1;

    public object Convert(object value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
    {
        // A non-Color value gives a default Color.
        var inputColor = (value as Color?) ?? new();

        var freeze = (parameter == null || !Boolean.TryParse(parameter.ToString(), out var doFreeze)) || doFreeze;

        if (UseComplementaryTextColor)
        {
            // The complementary colour goes through AtlasColor only to replace its alpha with the
            // scaled opacity, then comes back as a media Color.
            inputColor = inputColor.ToComplementaryTextColor();
            inputColor =
                new AtlasColor((byte)(ComplementaryTextColorOpacity * 255), inputColor.R, inputColor.G, inputColor.B)
                    .ToMediaColor();
        }

        return inputColor.ToSolidColorBrush(freeze);
    }

    public object ConvertBack(object value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
    {
        // A null or non-solid brush gives a default Color. With the flag set, the brush colour is
        // passed through ToComplementaryTextColor again before it is returned.
        var result = (value as SolidColorBrush)?.Color ?? new Color();

        if (UseComplementaryTextColor)
        {
            result = result.ToComplementaryTextColor();
        }

        return result;
    }

    public override object ProvideValue(IServiceProvider serviceProvider)
    {
        return this;
    }
}
