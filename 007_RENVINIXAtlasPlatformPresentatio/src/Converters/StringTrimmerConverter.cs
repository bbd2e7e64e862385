/*
 * One-way converter that shortens strings longer than a maximum length by cutting them and
 * appending "...". The maximum comes from the converter parameter, with 50 as the fallback; null
 * and non-string values come back as null.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Converters
{
    public class StringTrimmerConverter
        : OneWayValueConverterBase
    {
        protected const int DefaultMaxLength = 50;
        private const string DefaultPostfix = "...";

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var stringValue = value as string;
            var maxLength = System.ObjectExtensions.ToInt(parameter, DefaultMaxLength);
            return Trim(stringValue, maxLength);
        }

        protected string Trim(string value, int maxLength)
        {
            if (value == null || value.Length <= maxLength)
            {
                return value;
            }
            // For a maxLength of 10 and a 15-character string, the first 7 characters plus "..."
            // give exactly 10. A maxLength below 3 gives Substring a negative length, which makes
            // it throw.
            return value.Substring(0, (maxLength - DefaultPostfix.Length)) + DefaultPostfix;
        }
    }
}
