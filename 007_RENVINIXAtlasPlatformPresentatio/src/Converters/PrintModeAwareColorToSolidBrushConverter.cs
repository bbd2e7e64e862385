/*
 * Turns a WPF Color into a SolidColorBrush. When IsInPrintMode is true, the colour is first mapped
 * through AtlasColors.GetPrintColour. The class derives from DependencyObject so that
 * IsInPrintMode is a dependency property and can be bound or set in XAML on the converter
 * instance.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using AtlasColor = RENVINIX.Atlas.Api.Core.AtlasColors;
using MediaColor = System.Windows.Media.Color;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Converters
{
    public class PrintModeAwareColorToSolidBrushConverter : DependencyObject, IValueConverter
    {
        public static readonly DependencyProperty IsInPrintModeProperty =
            DependencyProperty.Register("IsInPrintMode", typeof(Boolean), typeof(PrintModeAwareColorToSolidBrushConverter), new PropertyMetadata(false));

        public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            // The conversion to a nullable Color yields no value for null or for any non-Color
            // input, so those cases return null instead of throwing.
            MediaColor? colorValue = value as MediaColor?;
            if (!colorValue.HasValue)
            {
                return null;
            }

            if (this.IsInPrintMode)
            {
                // The colour goes to the Atlas colour type, through the print mapping, and back to
                // a media colour before the brush is built.
                return new SolidColorBrush(AtlasColor.GetPrintColour(colorValue.Value.ToAtlasColor()).ToMediaColor());
            }

            return new SolidColorBrush(colorValue.Value);
        }

        public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            // The converter is one-way, so any ConvertBack call throws.
            throw new InvalidOperationException();
        }

        public Boolean IsInPrintMode
        {
            get { return (Boolean)this.GetValue(IsInPrintModeProperty); }
            set { this.SetValue(IsInPrintModeProperty, value); }
        }
    }
}
