using System.Windows;
using System.Windows.Media;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Helper
{
    /// <summary>
    ///     A class used to help with visually navigating XAML controls, particuarly when working with a ListBox item where you need to drill down into its child 
    ///     controls.  This is particularly helpful when working with Catel where the PrismListBox class doesn't necessarily expose all controls within.
    /// </summary>
    public static class VisualTreeNavigationHelper
    {
        /// <summary>
        ///     Finds a child within the visual tree, by name.
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="name"></param>
        /// <returns>The child, if found.</returns>
        public static DependencyObject FindChild(DependencyObject parent, string name)
        {
            // A null parent or a null or empty name never matches, so the search returns null at
            // once instead of walking the tree.
            if (parent == null || string.IsNullOrEmpty(name))
            {
                return null;
            }

            // The parent itself is tested first, so calling this on the element being looked for
            // returns that element.
            if (parent is FrameworkElement && (parent as FrameworkElement).Name == name)
            {
                return parent;
            }

            DependencyObject foundChild = null;

            // Until the template is applied, a templated control can report zero visual children
            // and the search would miss them. Children are searched depth-first in index order,
            // and the first match is returned.
            if (parent is FrameworkElement)
            {
                // Call ApplyTemplate in case the visual tree hasn't been built.
                (parent as FrameworkElement).ApplyTemplate();
            }

            var x = VisualTreeHelper.GetChildrenCount(parent);

            for (var i = 0; i < x; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                foundChild = FindChild(child, name);

                if (foundChild != null)
                {
                    break;
                }
            }
            return foundChild;
        }

        /// <summary>
        ///     Finds a child within the visual tree, by type/class.  For example:  FindChild&lt;TextBlock&gt;(parent);
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="parent"></param>
        /// <returns>The child, if found.</returns>
        public static T FindChild<T>(DependencyObject parent) where T : DependencyObject
        {
            // Confirm parent is valid. 
            if (parent == null)
            {
                return null;
            }

            // The parent is tested before its children, so a parent of type T is returned itself
            // rather than a descendant.
            if (parent is T)
            {
                return parent as T;
            }

            DependencyObject foundChild = null;

            // Same reason as the named search: without the applied template, the children may not
            // exist yet.
            if (parent is FrameworkElement)
            {
                // Call ApplyTemplate in case the visual tree hasn't been built.
                (parent as FrameworkElement).ApplyTemplate();
            }

            // The search is depth-first in index order, so the first T found on the deepest-left
            // path wins over a shallower T in a later sibling.
            var x = VisualTreeHelper.GetChildrenCount(parent);
            for (var i = 0; i < x; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                foundChild = FindChild<T>(child);
                if (foundChild != null)
                {
                    break;
                }
            }
            return foundChild as T;
        }
    }
}
