using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Converters;

/// <summary>
/// Converts an Image Source into its Hex Code in #AARRGGBB Format.
/// This only supports pixel formats that are first indexed as blue (B), then green (G) then red (R). A COMMON FORMAT.
/// For example, works with .png format.
/// </summary>
public sealed class ImageSourceToHexCodeConverter :
    MarkupExtension,
    IValueConverter
{
    /// <summary>
    /// Reads a single fixed pixel, at row 3 and byte offset 15, and formats it as a colour string.
    /// </summary>
    public object Convert(
        object? value,
        Type targetType,
        object? parameter,
        CultureInfo culture)
    {
        byte a = 255;
        byte r = 0;
        byte g = 0;
        byte b = 0;
        if (value is ImageSource)
        {
            // A non-bitmap ImageSource fails this cast.
            BitmapSource bitmapSource = (BitmapSource)value;
            // Four bytes per pixel assumes a 32-bit format.
            int stride = bitmapSource.PixelWidth * 4;
            byte[] pixels = new byte[bitmapSource.PixelHeight * stride];
            bitmapSource.CopyPixels(pixels, stride, 0);

            // Row 3 plus 12 bytes is pixel 3 of that row, and the final + 3 skips its blue, green
            // and red bytes, so the index lands on its alpha byte. The three bytes before it are the
            // same pixel's colour, and the image must be at least four pixels wide and four tall.
            int oneDimensionalMatrixIndexOfAlphaChannel = 3 * stride + 12 + 3;

            a = pixels[oneDimensionalMatrixIndexOfAlphaChannel];
            r = pixels[oneDimensionalMatrixIndexOfAlphaChannel - 3];
            g = pixels[oneDimensionalMatrixIndexOfAlphaChannel - 2];
            b = pixels[oneDimensionalMatrixIndexOfAlphaChannel - 1];
        }

        // The bytes are written as alpha, b, g, r.
        string hex = $"#{a:X2}{b:X2}{g:X2}{r:X2}";
        return hex;
    }

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }

    public override object ProvideValue(IServiceProvider serviceProvider)
    {
        return this;
    }
}
