/*
 * Ties a dispose callback to the closing of the window that hosts an element. On the first Loaded
 * event it finds the owning window, hooks Closing, then unhooks Loaded so this happens once. If no
 * window is found at load, dispose is never called. Dispose runs on the first Closing, even if
 * that close is later cancelled.
 */
using System.ComponentModel;
using System.Windows;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Extensions
{
    public static class FrameworkElementExtensions
    {
        public static void IsDisposable(this FrameworkElement frameworkElement, Action dispose)
        {
            void OnLoaded(object sender, RoutedEventArgs eventArgs)
            {
                var owner = Window.GetWindow(frameworkElement);
                if (owner != null)
                {
                    void OnClosing(object window, CancelEventArgs cancelEventArgs)
                    {
                        dispose();
                        owner.Closing -= OnClosing;
                    }

                    owner.Closing += OnClosing;
                }

                frameworkElement.Loaded -= OnLoaded;
            }

            frameworkElement.Loaded += OnLoaded;
        }
    }
}
