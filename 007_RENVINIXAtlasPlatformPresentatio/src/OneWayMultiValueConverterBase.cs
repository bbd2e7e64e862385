/*
 * Base for one-way multi-bindings that can be used directly as a XAML markup extension, because
 * ProvideValue returns the instance itself. ConvertBack returns a single Binding.DoNothing, so
 * source values are never written.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf
{
    public abstract class OneWayMultiValueConverterBase : MarkupExtension, IMultiValueConverter
    {
        public abstract object Convert(object[] value, Type targetType, object parameter, CultureInfo culture);

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) => new [] { Binding.DoNothing };

        public override object ProvideValue(IServiceProvider serviceProvider) => this;
    }
}
