/*
 * An attached SelectAllOnFocus flag that makes a TextBox select all of its text each time it gets
 * focus. The change callback creates one GotFocus handler per TextBox and keeps it in a private
 * attached property. The same delegate is subscribed when the flag turns true and removed when it
 * turns false.
 */
using System.Windows;
using System.Windows.Controls;


namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Behaviors
{
    public static class TextBoxBehaviour
    {
        /// <summary>
        /// No default is given, so it takes the bool default of false, and the callback first does
        /// work when the flag is set true.
        /// </summary>
        public static readonly DependencyProperty SelectAllOnFocusProperty =
            DependencyProperty.RegisterAttached("SelectAllOnFocus", typeof(bool), typeof(TextBoxBehaviour), new FrameworkPropertyMetadata(OnSelectAllOnFocusChanged));

        /// <summary>
        /// Holds the per-TextBox delegate, because a new lambda could not be used to unsubscribe
        /// the earlier one.
        /// </summary>
        private static readonly DependencyProperty GotFocusHandlerProperty =
            DependencyProperty.RegisterAttached("GotFocusHandler", typeof(RoutedEventHandler), typeof(TextBoxBehaviour));

        public static void SetSelectAllOnFocus(DependencyObject element, bool value)
        {
            element.SetValue(SelectAllOnFocusProperty, value);
        }
        public static bool GetSelectAllOnFocus(DependencyObject element)
        {
            return (bool)element.GetValue(SelectAllOnFocusProperty);
        }
        private static void SetGotFocusHandler(DependencyObject element, RoutedEventHandler value)
        {
            element.SetValue(GotFocusHandlerProperty, value);
        }
        private static RoutedEventHandler GetGotFocusHandler(DependencyObject element)
        {
            return (RoutedEventHandler)element.GetValue(GotFocusHandlerProperty);
        }

        private static void OnSelectAllOnFocusChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
        {
            // The cast throws if the property is set on anything other than a TextBox.
            var textBox = (TextBox)dependencyObject;
            var gotFocusHandler = GetGotFocusHandler(textBox);

            if ((bool)args.NewValue)
            {
                if (gotFocusHandler == null)
                {
                    //Create handler for the GotFocus event
                    gotFocusHandler = (sender, eventArgs) => ((TextBox)sender).SelectAll();
                    // Cached once and reused, so a true, false, true sequence re-adds the very
                    // delegate that the false branch can remove.
                    SetGotFocusHandler(textBox, gotFocusHandler);
                }

                //Attach the handler 
                textBox.GotFocus += gotFocusHandler;
            }
            else if (gotFocusHandler != null)
            {
                // The handler stays cached after removal, so setting the flag true again reuses
                // it.
                textBox.GotFocus -= gotFocusHandler;
            }
        }
    }
}
