using ActiproSoftware.Properties.Shared;
using System;
using System.Windows.Media;
using System.Windows.Data;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.UserControls.PropertyGrid
{
    /// <summary>
    /// A <see cref="OneWayValueConverterBase"/> that converts a <see cref="System.Windows.Media.Color"/> to its system name.
    /// </summary>
    public sealed class ColorToNameConverter : OneWayValueConverterBase
    {
        /// <summary>
        /// Converts a color to its name.
        /// </summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>A converted value.</returns>
        public override object Convert(object value, Type targetType, object parameter, global::System.Globalization.CultureInfo culture)
        {
            // Anything that is not a Color, including null, shows as an empty string.
            var color = value as Color?;

            if(color == null)
                return string.Empty;

            return color.Value.GetName();
        }
    }
}
