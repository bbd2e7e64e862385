using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Converters
{
    /// <summary>
    /// Resource lookup by key; null is returned when nothing matches.
    /// </summary>
    public sealed class StringToResourceConverter
        : OneWayValueConverterBase
    {
        #region OneWayValueConverterBase Overrides

        /// <summary>
        /// Looks up the application resource whose key is the incoming value.
        /// </summary>
        /// <param name="value">The bound source value.</param>
        /// <returns>
        /// The resource found, or null if the key is empty or no resource was found.
        /// </returns>
        public override object Convert(
            object value, Type targetType, object parameter, CultureInfo culture)
        {
            var resourceKey = value as string;

            // Guards TryFindResource, which cannot take a null key.
            if (string.IsNullOrEmpty(resourceKey))
            {
                return null;
            }

            // Searches application-level resources only, not the element tree of the bound
            // control.
            return Application.Current.TryFindResource(resourceKey);
        }

        #endregion
    }
}
