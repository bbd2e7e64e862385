/*
 * Adds an attached CaptureScroll to ScrollViewer. When it is true, the viewer handles the mouse
 * wheel itself in PreviewMouseWheel and marks the event handled, so no other element processes
 * that wheel turn.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Behaviors
{
    public static class ScrollViewerBehaviors
    {
        public static readonly DependencyProperty CaptureScrollProperty =
            DependencyProperty.RegisterAttached("CaptureScroll", typeof(bool), typeof(ScrollViewerBehaviors),
                new PropertyMetadata(false, OnCaptureScrollChanged));


        public static bool GetCaptureScroll(DependencyObject element)
        {
            return (bool) element.GetValue(CaptureScrollProperty);
        }

        public static void SetCaptureScroll(DependencyObject element, bool value)
        {
            element.SetValue(CaptureScrollProperty, value);
        }

        private static void OnCaptureScrollChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // A hard cast, so setting the property on anything but a ScrollViewer throws.
            var scrollViewer = (ScrollViewer) d;
            if ((bool) e.NewValue)
            {
                // The callback runs only when the value actually changes, so setting true twice
                // does not subscribe twice.
                scrollViewer.PreviewMouseWheel += ScrollViewer_PreviewMouseWheel;
            }
            else
            {
                scrollViewer.PreviewMouseWheel -= ScrollViewer_PreviewMouseWheel;
            }
        }

        private static void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var scroll = (ScrollViewer) sender;
            // Example: an offset of 300 with a Delta of 120 (wheel up) gives 180. The offset units
            // depend on whether the content scrolls logically or physically.
            scroll.ScrollToVerticalOffset(scroll.VerticalOffset - e.Delta);
            e.Handled = true;
        }
    }
}
