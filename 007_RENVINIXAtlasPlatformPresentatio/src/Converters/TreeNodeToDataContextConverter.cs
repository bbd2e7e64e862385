/*
 * Maps a TreeNode back to its DataContext, but only in the target-to-source direction. This suits
 * bindings that push a selected tree node back to a source.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using RENVINIX.Atlas.Platform.Presentation.Wpf.UserControls.TreeListViewControls;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Converters
{
    /// <summary>
    /// Converts TreeNode in ItemsControl.SelectedItem to DataContext
    /// </summary>
    public sealed class TreeNodeToDataContextConverter : IValueConverter
    {
        public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            // Returning UnsetValue makes the binding leave the target unchanged (or use its
            // fallback) instead of writing a value from the source.
            return DependencyProperty.UnsetValue;
        }

        public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            var itemNode = value as TreeNode;
            // A null value or a non-TreeNode value yields null.
            return itemNode?.DataContext;
        }
    }
}
