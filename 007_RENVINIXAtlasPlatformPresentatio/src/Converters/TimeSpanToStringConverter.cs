/*
 * Converts between a TimeSpan and minutes:seconds text for display and editing.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Converters
{
    public class TimeSpanToStringConverter
        : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var ts = value as TimeSpan? ?? default(TimeSpan);
            // Only the Minutes component is shown, so hours are dropped: 1:05:07 displays as 5:07.
            // A value that is not a TimeSpan displays as 0:00.
            return $"{ts.Minutes:D1}:{ts.Seconds:D2}";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only "m:ss" or "mm:ss" parses; anything else gives zero.
            return TimeSpan.TryParseExact((string)value, new[] { "m\\:ss", "mm\\:ss" }, CultureInfo.InvariantCulture, out var ts)
                ? ts
                : default(TimeSpan);
        }

        #endregion IValueConverter Members
    }
}
