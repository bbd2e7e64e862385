using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Converters
{
    /// <summary>
    /// Converts visibility to the boolean value so it can be consumed by the CheckBox, for example.
    /// </summary>
    public sealed class VisbilityToBooleanConverter
        : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Hidden and Collapsed both map to false; a non-Visibility value throws.
            return (Visibility)value == Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // False maps to Collapsed, never Hidden, so a round trip turns Hidden into Collapsed.
            return (bool)value ? Visibility.Visible : Visibility.Collapsed;
        }

        #endregion
    }
}
