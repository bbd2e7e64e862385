/*
 * Provides a bindable, two-way SelectedItem for a TreeView, whose own SelectedItem cannot be set.
 * A tree selection change writes the new item into SelectedItem. Setting SelectedItem from outside
 * runs a callback that finds the matching TreeViewItem and marks it selected.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Xaml.Behaviors;


namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Behaviors
{
    public sealed class TreeViewSelectedItemBehavior : Behavior<TreeView>
    {
        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        // Using a DependencyProperty as the backing store for SelectedItem.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register(nameof(SelectedItem), typeof(object), typeof(TreeViewSelectedItemBehavior), new UIPropertyMetadata(null, OnSelectedItemChanged));

        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.SelectedItemChanged += OnTreeViewSelectedItemChanged;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            if (AssociatedObject != null)
            {
                AssociatedObject.SelectedItemChanged -= OnTreeViewSelectedItemChanged;
            }
        }

        private static void OnSelectedItemChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // The new value may already be a TreeViewItem. Otherwise it is treated as a data item,
            // and the descendant whose DataContext is the same object, compared by reference, is
            // used.
            var item = e.NewValue as TreeViewItem;
            if (item == null)
            {
                var behavior = (TreeViewSelectedItemBehavior)sender;
                item = behavior.AssociatedObject.FindChildren<TreeViewItem>().FirstOrDefault(i => i.DataContext == e.NewValue);
            }

            // If no matching item is found, nothing changes. Selecting an item raises the tree's
            // SelectedItemChanged, which writes the same value back. An unchanged dependency
            // property value does not re-run this callback, so there is no loop.
            item?.SetValue(TreeViewItem.IsSelectedProperty, true);
        }

        private void OnTreeViewSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // Pushes the tree's new selection, which for a data-bound tree is the data item, out
            // to whatever is bound here.
            SelectedItem = e.NewValue;
        }
    }
}
