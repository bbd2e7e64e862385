/*
 * Base for WPF converters that only convert from source to target; subclasses supply Convert.
 */
using System;
using System.Windows.Data;
using System.Windows.Markup;

namespace System.Windows.Data
{
    public abstract class OneWayValueConverterBase : MarkupExtension, IValueConverter
    {
        public abstract object Convert(object value, Type targetType, object parameter, global::System.Globalization.CultureInfo culture);
        public object ConvertBack(object value, Type targetType, object parameter, global::System.Globalization.CultureInfo culture)
        {
            // DoNothing leaves the source unchanged, so two-way bindings never write back.
            return Binding.DoNothing;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Returning itself lets XAML use the converter inline, without a resource.
            return this;
        }
    }
}
