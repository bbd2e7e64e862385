using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using RENVINIX.Atlas.Api.Data.Parameters;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Extensions
{
    public static class ListBoxDragDropExtensions
    {
        /// <summary>
        /// Walks up from the hit element to a ListBoxItem that belongs to this list; reaching the
        /// list itself means empty space inside it.
        /// </summary>
        private static object GetObjectFromPoint(this ListBox listBox, Point point)
        {
            var element = listBox.InputHitTest(point) as UIElement;

            while (true)
            {
                if (element == null)
                {
                    return null;
                }

                if (element is ListBoxItem listBoxItem &&
                    listBox.ItemContainerGenerator.IndexFromContainer(listBoxItem) >= 0)
                {
                    return listBoxItem;
                }

                element = VisualTreeHelper.GetParent(element) as UIElement;
                // Returns the list box to signal a hit inside it that is not on any item.
                if (Equals(element, listBox))
                {
                    return element;
                }
            }
        }

        public static int GetTargetListBoxItemIndex(this ListBox listBox, Point point)
        {
            var element = listBox.GetObjectFromPoint(point);

            if (element is ListBoxItem listBoxItem)
            {
                // Items are assumed to be IDisposable; Cast throws for any other item type.
                var firstItem = listBox.Items.Cast<IDisposable>().Where(x => x != null).FirstOrDefault();
                if (firstItem is IParameterSetController)
                {
                    return GetIndexForParameterSetController(listBox, listBoxItem);
                }

                return listBox.ItemContainerGenerator.IndexFromContainer(listBoxItem);
            }

            // Dropping on empty space in the list targets the last index, which is -1 for an empty
            // list.
            if (Equals(element, listBox))
            {
                return listBox.Items.Count - 1;
            }

            // -1 means the point is outside the list.
            return -1;
        }

        public static ListBoxItem? ListBoxItemAtPoint(this ListBox listBox, Point point)
        {
            return listBox.GetObjectFromPoint(point) as ListBoxItem;
        }

        /// <summary>
        ///     We need special logic for parameter set controller because the list will be the parameter set property, which is
        ///     not a list.
        ///     The drag drop factory returns a property descriptor with a parameter set controller as an index into this, and
        ///     we store the
        ///     index we're trying to move to as a parameter set controller.
        /// </summary>
        private static int GetIndexForParameterSetController(ListBox listBox, ListBoxItem item)
        {
            if (item.DataContext is not IParameterSetController key)
            {
                return -1;
            }

            var index = 0;
            foreach (var controller in listBox.Items)
            {
                // Matches on InstanceIdentifier rather than reference; every item must be an
                // IParameterSetController or the cast throws.
                if (((IParameterSetController)controller).InstanceIdentifier == key.InstanceIdentifier)
                {
                    return index;
                }

                index++;
            }

            return -1;
        }
    }
}
