/*
 * Converter that treats the bound value as a resource key and returns the matching application
 * resource through TryFindResource. Null, non-string or empty values give null.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Converters
{
    public class StringToImageResourceConverter
        : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object resourceName, Type type, object parameter, CultureInfo culture)
        {
            if (string.IsNullOrEmpty(resourceName as string)) return null;
            return Application.Current.TryFindResource(resourceName.ToString());
        }

        public object ConvertBack(object o, Type type, object parameter, CultureInfo culture)
        {
            // Reverse conversion is unsupported and always throws, so bindings that use this
            // converter must be one-way.
            throw new NotSupportedException();
        }

        #endregion IValueConverter Members
    }
}
