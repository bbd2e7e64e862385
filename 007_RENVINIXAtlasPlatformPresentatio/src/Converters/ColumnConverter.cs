using System;
using System.Globalization;
using System.Windows.Data;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Converters
{
    /// <summary>
    /// One instance serves every column of a grid: the column's own converter comes as the
    /// converter parameter and is applied to the cell value. Without one the value passes
    /// unchanged.
    /// </summary>
    public sealed class ColumnConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return parameter is IValueConverter columnConverter ? columnConverter.Convert(value, targetType, null, culture) : value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return parameter is IValueConverter columnConverter ? columnConverter.ConvertBack(value, targetType, null, culture) : value;
        }
    }
}
