/*
 * Declares an attached SolidColorBrush property with plain accessors and no change callback, so it
 * only carries a brush on an element for styles or bindings to read.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Media;


namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Behaviors
{
    // designed for ItemColor.PickerValue
    [ExcludeFromCodeCoverage]
    public static class SetColorBehaviour
    {
        /// <summary>
        /// XAML resolves this as SetColorBehaviour.ColorBrush through the registered name and the
        /// Get/SetColorBrush accessors, not through this field's name.
        /// </summary>
        public static readonly DependencyProperty SetColorProperty =
            DependencyProperty.RegisterAttached("ColorBrush", typeof(SolidColorBrush), typeof(SetColorBehaviour));

        public static void SetColorBrush(DependencyObject obj, SolidColorBrush brush)
        {
            obj.SetValue(SetColorProperty, brush);
        }

        public static SolidColorBrush GetColorBrush(DependencyObject obj)
        {
            return (SolidColorBrush)obj.GetValue(SetColorProperty);
        }
    }
}
