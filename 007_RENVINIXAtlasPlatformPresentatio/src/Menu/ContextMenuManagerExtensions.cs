/*
 * Gives any element an attached DataContext property whose changes are copied onto the element's
 * ContextMenu, so the menu's DataContext can be set separately from the element's own.
 */
using System.Windows;
using System.Windows.Controls;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Menu
{
    public static class ContextMenuManagerExtensions
    {
        #region - DataContextProperty -

        public static readonly DependencyProperty DataContextProperty =
           DependencyProperty.RegisterAttached("DataContext",
           typeof(object),
           typeof(ContextMenuManagerExtensions), new UIPropertyMetadata(DataContextChanged));

        public static object GetDataContext(FrameworkElement frameworkElement)
        {
            return frameworkElement.GetValue(DataContextProperty);
        }

        public static void SetDataContext(FrameworkElement frameworkElement, object value)
        {
            frameworkElement.SetValue(DataContextProperty, value);
        }

        /// <summary>
        /// Runs only when the attached value changes, so a ContextMenu assigned afterwards gets
        /// nothing until the value changes again; targets that are not FrameworkElements are
        /// ignored.
        /// </summary>
        private static void DataContextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var frameworkElement = d as FrameworkElement;

            if (frameworkElement == null)
            {
                return;
            }

            if (frameworkElement.ContextMenu != null)
            {
                // Reads back through the getter, which at this point holds the new value.
                frameworkElement.ContextMenu.DataContext = GetDataContext(frameworkElement);
            }
        }
        #endregion

    }
}
