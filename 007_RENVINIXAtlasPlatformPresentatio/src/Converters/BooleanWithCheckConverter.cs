using System;
using System.Globalization;
using System.Windows.Data;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Converters
{
    /// <summary>
    /// Passes a boolean through and turns anything else (null, a missing indexer entry, another
    /// type) into false, so a bool target never receives a value it cannot take.
    /// </summary>
    public sealed class BooleanWithCheckConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool boolean && boolean;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool boolean && boolean;
        }
    }
}
