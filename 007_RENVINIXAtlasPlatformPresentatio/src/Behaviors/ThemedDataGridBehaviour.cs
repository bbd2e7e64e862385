/*
 * Two independent attached properties for DataGrid. ThemedRowStyle copies the setters and triggers
 * of a supplied Style into a new sealed DataGridRow style based on the grid's current RowStyle.
 * That merge runs immediately if the grid is loaded, otherwise at its next Loaded event.
 * AutoScrollToSelectedItem hooks SelectionChanged so each new selection is scrolled into view.
 * Each feature keeps its handler delegate in a private attached property so the same instance can
 * be unsubscribed when the value is cleared.
 */
using System.Windows;
using System.Windows.Controls;


namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Behaviors
{
    public static class ThemedDataGridBehaviour
    {
        public static readonly DependencyProperty ThemedRowStyleProperty =
            DependencyProperty.RegisterAttached("ThemedRowStyle", typeof(Style), typeof(ThemedDataGridBehaviour), new PropertyMetadata(null, OnThemedRowStyleChanged));

        public static readonly DependencyProperty AutoScrollToSelectedItemProperty =
            DependencyProperty.RegisterAttached("AutoScrollToSelectedItem", typeof(bool), typeof(ThemedDataGridBehaviour), new FrameworkPropertyMetadata(false, OnAutoScrollToSelectedItemChanged));

        /// <summary>
        /// Holds the pending Loaded delegate for the row-style merge, or null once the style is
        /// cleared.
        /// </summary>
        private static readonly DependencyProperty LoadedEventHandlerProperty =
            DependencyProperty.RegisterAttached("LoadedEventHandler", typeof(RoutedEventHandler), typeof(ThemedDataGridBehaviour), new PropertyMetadata(null));

        private static readonly DependencyProperty SelectionChangedEventHandlerProperty =
            DependencyProperty.RegisterAttached("SelectionChangedEventHandler", typeof(SelectionChangedEventHandler), typeof(ThemedDataGridBehaviour));

        public static Style GetThemedRowStyle(DependencyObject element)
        {
            return (Style)element.GetValue(ThemedRowStyleProperty);
        }

        public static void SetThemedRowStyle(DependencyObject element, Style value)
        {
            element.SetValue(ThemedRowStyleProperty, value);
        }
        public static bool GetAutoScrollToSelectedItem(DependencyObject element)
        {
            return (bool)element.GetValue(AutoScrollToSelectedItemProperty);
        }

        public static void SetAutoScrollToSelectedItem(DependencyObject element, bool value)
        {
            element.SetValue(AutoScrollToSelectedItemProperty, value);
        }
        private static RoutedEventHandler GetLoadedEventHandler(DependencyObject element)
        {
            return (RoutedEventHandler)element.GetValue(LoadedEventHandlerProperty);
        }
        private static void SetLoadedEventHandler(DependencyObject element, RoutedEventHandler value)
        {
            element.SetValue(LoadedEventHandlerProperty, value);
        }

        private static SelectionChangedEventHandler GetSelectionChangedEventHandler(DependencyObject element)
        {
            return (SelectionChangedEventHandler)element.GetValue(SelectionChangedEventHandlerProperty);
        }
        private static void SetSelectionChangedEventHandler(DependencyObject element, SelectionChangedEventHandler value)
        {
            element.SetValue(SelectionChangedEventHandlerProperty, value);
        }

        private static void OnThemedRowStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            DataGrid dataGrid = (DataGrid)d;
            var loadedHandler = GetLoadedEventHandler(dataGrid);

            if (args.NewValue != null)
            {
                if (loadedHandler == null)
                {
                    // Closes over dataGrid, so the merge always writes to the grid whose property
                    // changed.
                    loadedHandler = (s, e) =>
                    {
                        FrameworkElement fe = (FrameworkElement)s;
                        // Removes itself so the merge runs once per subscription. When called
                        // directly for an already loaded grid, nothing is subscribed and the
                        // removal has no effect.
                        fe.Loaded -= GetLoadedEventHandler(fe);
                        // Read when the handler runs, so the latest ThemedRowStyle value is used
                        // rather than the value at subscription time.
                        Style sourceStyle = GetThemedRowStyle(fe);

                        // Based on the current RowStyle, so existing row styling is kept and the
                        // copied setters take precedence for the same property. Running the merge
                        // again builds on the previously merged style, since RowStyle then holds
                        // it.
                        var newStyle = new Style
                        {
                            BasedOn = dataGrid.RowStyle,
                            TargetType = typeof(DataGridRow)
                        };

                        foreach (var setter in sourceStyle.Setters)
                            newStyle.Setters.Add(setter);

                        foreach (var trigger in sourceStyle.Triggers)
                            newStyle.Triggers.Add(trigger);

                        // Sealed before assignment, so the merged style can no longer be modified.
                        newStyle.Seal();
                        dataGrid.RowStyle = newStyle;
                    };

                    SetLoadedEventHandler(dataGrid, loadedHandler);
                }

                // A grid that has already loaded will not raise Loaded again until it is reloaded,
                // so the merge is applied now.
                if (dataGrid.IsLoaded)
                {
                    loadedHandler(dataGrid, new RoutedEventArgs());
                }
                else
                {
                    dataGrid.Loaded += loadedHandler;
                }
            }
            else if (loadedHandler != null)
            {
                // Clearing the style unhooks a pending merge and forgets the handler. A merged
                // RowStyle that was already applied is left as it is.
                dataGrid.Loaded -= loadedHandler;
                SetLoadedEventHandler(dataGrid, null);
            }
        }

        private static void OnAutoScrollToSelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            DataGrid dataGrid = (DataGrid)d;
            // Reuses the cached delegate, so toggling the flag subscribes the same instance each
            // time.
            var selectionChangedHandler = GetSelectionChangedEventHandler(d);

            if ((bool)args.NewValue)
            {
                if (selectionChangedHandler == null)
                {
                    selectionChangedHandler = (s, e) =>
                    {
                        DataGrid dg = (DataGrid)s;
                        // A cleared selection, where SelectedItem is null, is not scrolled.
                        if (dg.SelectedItem != null)
                        {
                            dg.ScrollIntoView(dg.SelectedItem);
                        }
                    };

                    SetSelectionChangedEventHandler(d, selectionChangedHandler);
                }

                dataGrid.SelectionChanged += selectionChangedHandler;
            }
            else
            {
                // Unhooks the cached delegate, which stays stored for reuse if the flag is set
                // true again.
                dataGrid.SelectionChanged -= selectionChangedHandler;
            }
        }
    }
}
