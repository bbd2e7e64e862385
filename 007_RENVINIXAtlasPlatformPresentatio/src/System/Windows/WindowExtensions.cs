/*
 * Pairs showing a window with activating it, for both the IWindow abstraction and the WPF Window.
 */
using System.Windows;
using RENVINIX.Atlas.Api.Presentation.Windows;
using RealWindow = global::System.Windows.Window;

namespace System.Windows
{
    public static class WindowExtensions
    {
        public static void ShowAndActivate(this IWindow window)
        {
            window.Show();
            window.Activate();
        }

        public static void ShowAndActivate(this RealWindow window)
        {
            window.Show();
            window.Activate();
        }
        public static void ShowDialogAndActivate(this IWindow window)
        {
            window.ShowDialog();
            window.Activate();
        }
        public static void ShowDialogAndActivate(this RealWindow window)
        {
            // ShowDialog blocks until the dialog closes, so Activate runs only after that.
            window.ShowDialog();
            window.Activate();
        }
    }
}
