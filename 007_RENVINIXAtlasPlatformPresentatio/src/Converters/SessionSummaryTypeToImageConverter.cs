using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Properties;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Converters
{
    /// <summary>
    /// Determines the image based on the SessionState value and the SessionSummaryType value.
    /// </summary>
    public sealed class SessionSummaryTypeToImageConverter
        : IMultiValueConverter
    {
        #region IMultiValueConverter Members

        /// <summary>
        /// Converts the session state value to an image.
        /// </summary>
        public object Convert(
            object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Accepts either the enum or its name as a string, so both typed and string-bound
            // sources map to the same cases below.
            string sessionState = null;
            if (values[0] is SessionState)
            {
                sessionState = ((SessionState)values[0]).ToString();
            }
            else
            {
                sessionState = values[0] as string;
            }
            
            // A missing or non-string type yields no image, whatever the state is.
            var sessionType = values[1] as string;

            if (sessionType == null)
            {
                return null;
            }
            
            // File sessions always show the file image, whatever their state; the state switch
            // below only applies to other session types.
            if (sessionType == "FileSession")
            {
                return Application.Current.TryFindResource(PresentationResources.ImageFileWhite);
            }

            // Matches on enum names, so renaming a SessionState member silently drops its image.
            switch (sessionState)
            {
                case "Historical":
                    return Application.Current.TryFindResource(PresentationResources.ImageDbGreen);

                case "Live":
                    return Application.Current.TryFindResource(PresentationResources.ImageRecorderRed);

                // Unknown or null state gives no image rather than a fallback.
                default:
                    return null;
            } 

        }

        /// <summary>
        /// Converts the image back to the SessionState value (not supported at this time).
        /// </summary>
        public object[] ConvertBack(
            object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
