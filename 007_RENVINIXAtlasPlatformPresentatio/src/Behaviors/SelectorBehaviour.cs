/*
 * An attached boolean that, once set true on a Selector, selects the first item when the control
 * loads and then tries to focus it. The change callback builds a Loaded handler closure and stores
 * that exact delegate in a private attached property before subscribing it. The handler and the
 * false branch both read it back to unsubscribe. Because the handler removes itself on its first
 * run, the select-and-focus happens once per subscription, not on every later Loaded.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;


namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Behaviors
{
    public static class SelectorBehaviour
    {
        public static readonly DependencyProperty SelectFirstItemAndSetFocusProperty =
            DependencyProperty.RegisterAttached("SelectFirstItemAndSetFocus", typeof(bool), typeof(SelectorBehaviour), new FrameworkPropertyMetadata(false, OnSelectFirstItemAndSetFocusChanged));
        public static bool GetSelectFirstItemAndSetFocus(DependencyObject element)
        {
            return (bool)element.GetValue(SelectFirstItemAndSetFocusProperty);
        }
        public static void SetSelectFirstItemAndSetFocus(DependencyObject element, bool value)
        {
            element.SetValue(SelectFirstItemAndSetFocusProperty, value);
        }

        /// <summary>
        /// Needed because each lambda is a new delegate instance, so only this stored reference can
        /// be removed later.
        /// </summary>
        private static readonly DependencyProperty LoadedRoutedEventHandlerProperty =
            DependencyProperty.RegisterAttached("LoadedRoutedEventHandler", typeof(RoutedEventHandler), typeof(SelectorBehaviour));

        private static RoutedEventHandler GetLoadedRoutedEventHandler(DependencyObject element)
        {
            return (RoutedEventHandler)element.GetValue(LoadedRoutedEventHandlerProperty);
        }
        private static void SetLoadedRoutedEventHandler(DependencyObject element, RoutedEventHandler value)
        {
            element.SetValue(LoadedRoutedEventHandlerProperty, value);
        }

        private static void OnSelectFirstItemAndSetFocusChanged(DependencyObject element, DependencyPropertyChangedEventArgs args)
        {
            // The cast throws for any element that is not a Selector.
            var selector = (Selector)element;

            if ((bool)args.NewValue)
            {
                RoutedEventHandler loadedHandler = (s, e) =>
                {
                    // Self-removal happens before any work, so a later reload of the same control
                    // does not reselect item 0.
                    selector.Loaded -= GetLoadedRoutedEventHandler(selector);
                    // An empty list gets no selection and no focus change.
                    if (selector.Items.Count > 0)
                    {
                        selector.SelectedIndex = 0;

                        // Only set focus the element when the first item is used (otherwise we end up with
                        // the first item being selected, ALL elements in the list highlighted and the keyboard
                        // hotkeys no longer working.
                        var firstElement = (FrameworkElement)selector.ItemContainerGenerator.ContainerFromItem(selector.Items[0]);
                        // A non-focusable container is searched for DataGridCell descendants
                        // instead. A null container, which happens when no container has been
                        // generated for the item, goes to the else branch.
                        if (firstElement != null && firstElement.Focusable == false)
                        {
                            // we might have a datalist cell that is selectable - by far the easier way
                            var cells = firstElement.FindChildren<DataGridCell>().ToList();
                            // Focus is moved only when no cell already holds it. If no cell is
                            // focusable, nothing is focused and the selector itself is not focused
                            // either.
                            if (cells.All(c => !c.IsFocused))
                            {
                                var cellToFocus = cells.FirstOrDefault(cell => cell.Focusable);
                                if (cellToFocus != null)
                                {
                                    cellToFocus.Focus();
                                    return;
                                }
                            }
                        }
                        else
                        {
                            // A null container, or one that already has focus, falls through to
                            // focusing the selector itself.
                            if (firstElement != null && !firstElement.IsFocused)
                            {
                                firstElement.Focus();
                                return;
                            }

                            selector.Focus();
                        }
                    }
                };

                // Stored before subscribing so the handler can find its own reference when Loaded
                // fires.
                SetLoadedRoutedEventHandler(selector, loadedHandler);
                selector.Loaded += loadedHandler;
            }
            else
            {
                // Unhooks the stored handler if it has not run yet. The stored reference itself
                // stays in place.
                selector.Loaded -= GetLoadedRoutedEventHandler(selector);
            }
        }
    }
}
