/*
 * Value-type holder for one dependency property, used as a PropertyCollection entry. A
 * default-constructed item has a null Property.
 */
using System.Windows;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Behaviors.LayoutSettings
{
    public struct PropertyItem
    {
        public PropertyItem(DependencyProperty property)
            : this()
        {
            Property = property;
        }

        /// <summary>
        /// Gets the Property.
        /// </summary>
        public DependencyProperty Property { get; private set; }
    }
}
