// Stands in for the ActiproSoftware.Windows.Media namespace (WPF control suite, shared part): plain stand-in.
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using ActiproSoftware.Properties.Shared;

namespace ActiproSoftware.Windows.Media
{
    /// <summary>
    /// Walks up the element tree.
    /// </summary>
    public static class VisualTreeHelperExtended
    {
        /// <summary>
        /// Returns the nearest ancestor of the given type, following visual parents and, where an
        /// element has none, its logical parent; null when there is none.
        /// </summary>
        public static DependencyObject GetAncestor(this DependencyObject obj, Type ancestorType)
        {
            if (ancestorType == null)
            {
                throw new ArgumentNullException(nameof(ancestorType), SR.AncestorTypeRequired);
            }

            var current = GetParent(obj);
            while (current != null)
            {
                if (ancestorType.IsInstanceOfType(current))
                {
                    return current;
                }

                current = GetParent(current);
            }

            return null;
        }

        private static DependencyObject GetParent(DependencyObject obj)
        {
            if (obj == null)
            {
                return null;
            }

            var parent = obj is Visual || obj is Visual3D ? VisualTreeHelper.GetParent(obj) : null;
            return parent ?? LogicalTreeHelper.GetParent(obj);
        }
    }
}
