/*
 * Parses a colour string into a SolidColorBrush for one-way bindings. Because it is also a
 * MarkupExtension, it can be used inline in XAML.
 */
using System;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Converters
{
    public sealed class StringToColorConverterAsSolidBrush : MarkupExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            if (value == null)
                return null;
            // A non-string value fails the cast and throws. A string that BrushConverter parses
            // into a brush type other than SolidColorBrush gives null through the as cast.
            return new BrushConverter().ConvertFromString((string)value) as SolidColorBrush;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Returning the instance itself lets XAML use the converter without declaring it as a
            // resource.
            return this;
        }
    }
}
