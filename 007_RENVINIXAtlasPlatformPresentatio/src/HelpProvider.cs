/*
 * Attaches help topics to WPF elements and answers the Help command for any FrameworkElement by
 * opening documentation in the default browser. The static constructor registers both the attached
 * property and a class-wide command binding, so a topic set in XAML takes effect with no
 * per-element setup.
 */
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Input;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf
{
    [ExcludeFromCodeCoverage]
    public static class HelpProvider
    {
        public static readonly DependencyProperty HelpTopicProperty;
        private const string HelpSuffix = ".htm";
        private const string HelpPrefix = "/atlas/";

        private static string helpFilePath;

        static HelpProvider()
        {
            // Register attached properties
            HelpTopicProperty = DependencyProperty.RegisterAttached("HelpTopic", typeof(string), typeof(HelpProvider));

            // Register some command bindings
            CommandManager.RegisterClassCommandBinding(typeof(FrameworkElement), new CommandBinding(ApplicationCommands.Help, ShowHelpExecuted, ShowHelpCanExecute));
        }

        public static string GetHelpTopic(DependencyObject obj) => (string)obj.GetValue(HelpTopicProperty);

        public static void Initialise(string helpFile) => helpFilePath = helpFile;

        public static void SetHelpTopic(DependencyObject obj, string value) => obj.SetValue(HelpTopicProperty, value);

        /// <summary>
        /// UseShellExecute hands the address to the shell, so the default browser opens it.
        /// </summary>
        public static void ShowHelpTableOfContents() => Process.Start(new ProcessStartInfo("https://docs.example/") { UseShellExecute = true });

        public static void ShowHelpTopic(string helpTopic)
        {
            // A null or empty topic opens the contents page, and any other topic opens one fixed
            // page.
            if (string.IsNullOrEmpty(helpTopic))
            {
                ShowHelpTableOfContents();
            }
            else
            {
                Process.Start(new ProcessStartInfo("https://docs.example/key-functionality/visualise/atlas/") { UseShellExecute = true });
            }
        }

        private static void ShowHelpCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // CanExecute is set only when the element carries a topic. An empty topic also counts,
            // and it then leads to the contents page.
            if (GetHelpTopic(sender as FrameworkElement) != null)
            {
                e.CanExecute = true;
            }
        }

        private static void ShowHelpExecuted(object sender, ExecutedRoutedEventArgs e) => ShowHelpTopic(GetHelpTopic(sender as FrameworkElement));
    }
}
