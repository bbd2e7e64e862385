/*
 * Mirrors a ListBox's multi-selection into a bindable SelectedItems property, which binds two-way
 * by default. Each SelectionChanged copies the control's current selection into a new List<T> and
 * assigns it, so a bound view model receives a fresh list on every change. Nothing here pushes a
 * bound value back into the ListBox selection.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Microsoft.Xaml.Behaviors;


namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Behaviors
{
    public class ListSelectedItemsBehaviour<T> : Behavior<ListBox>
    {
        // Using a DependencyProperty as the backing store for SelectedItems.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty SelectedItemsProperty =
            DependencyProperty.Register(nameof(SelectedItems), typeof(IList), typeof(ListSelectedItemsBehaviour<T>), new FrameworkPropertyMetadata(null) { BindsTwoWayByDefault = true });

        public IList<T> SelectedItems
        {
            get { return (IList<T>)GetValue(SelectedItemsProperty); }
            set { SetValue(SelectedItemsProperty, value); }
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.SelectionChanged += OnSelectionChanged;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            if (AssociatedObject != null)
            {
                AssociatedObject.SelectionChanged -= OnSelectionChanged;
            }
        }
        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Cast<T> throws if any selected item is not a T. An empty selection assigns an empty
            // list, not null.
            this.SelectedItems = this.AssociatedObject.SelectedItems.Cast<T>().ToList();
        }
    }
}
