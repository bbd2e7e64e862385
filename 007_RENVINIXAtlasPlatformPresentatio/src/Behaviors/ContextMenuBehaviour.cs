/*
 * Makes a ContextMenu re-read its ItemsSource binding each time it opens, so items come from the
 * source's current value even if the source raised no change notification. The Opened handler is
 * created once per menu and kept in a private attached property, so the same instance can be
 * removed when RefreshOnOpen goes back to false.
 */
using System.Windows;
using System.Windows.Controls;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Behaviors
{
    public static class ContextMenuBehaviour
    {
        public static readonly DependencyProperty RefreshOnOpenProperty =
            DependencyProperty.RegisterAttached(
                "RefreshOnOpen",
                typeof (bool), 
                typeof (ContextMenuBehaviour), 
                new PropertyMetadata(false, OnRefreshOnOpenChanged));

        /// <summary>
        /// Holds each menu's handler delegate. A lambda cannot be unsubscribed without a reference
        /// to the same instance, so it is kept on the element itself.
        /// </summary>
        private static readonly DependencyProperty ContextMenuOpeningHandlerProperty =
            DependencyProperty.RegisterAttached(
                "ContextMenuOpeningHandler",
                typeof (RoutedEventHandler),
                typeof (ContextMenuBehaviour),
                new PropertyMetadata(null));

        public static bool GetRefreshOnOpen(DependencyObject element)
        {
            return (bool)element.GetValue(RefreshOnOpenProperty);
        }

        public static void SetRefreshOnOpen(DependencyObject element, bool value)
        {
            element.SetValue(RefreshOnOpenProperty, value);
        }

        private static RoutedEventHandler GetContextMenuOpeningHandler(DependencyObject element)
        {
            return (RoutedEventHandler) element.GetValue(ContextMenuOpeningHandlerProperty);
        }

        private static void OnRefreshOnOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            // The property may only be set on a ContextMenu; the direct cast throws for any other
            // element.
            var contextMenu = (ContextMenu) d;
            var handler = GetContextMenuOpeningHandler(contextMenu);
            if ((bool) args.NewValue)
            {
                if (handler == null)
                {
                    handler = (s, e) =>
                    {
                        // The lambda uses the sender rather than a captured menu. The expression
                        // is null when ItemsSource is set directly or not bound, and then nothing
                        // happens.
                        var be = ((ContextMenu) s).GetBindingExpression(ItemsControl.ItemsSourceProperty);
                        if (be != null)
                        {
                            // UpdateTarget re-reads the binding's source value into ItemsSource.
                            be.UpdateTarget();
                        }
                    };
                    // Storing the handler lets a later false remove it, and lets a later true
                    // reuse it instead of building another.
                    SetContextMenuOpeningHandler(contextMenu, handler);
                }
                contextMenu.Opened += handler;
            }
            else
            {
                if (handler != null)
                {
                    contextMenu.Opened -= handler;
                }
            }
        }

        private static void SetContextMenuOpeningHandler(DependencyObject element, RoutedEventHandler value)
        {
            element.SetValue(ContextMenuOpeningHandlerProperty, value);
        }
    }
}
