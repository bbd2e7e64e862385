/*
 * Builds a context-menu item that hosts an inline text box for renaming a view model. The box is
 * pre-filled with the current title. When the box loses focus, a behaviour trigger invokes the
 * given command with a RenameParameters bundle. The label and box share a stretched DockPanel used
 * as the item's header.
 */
using RENVINIX.Atlas.Api.Presentation.ViewModels;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Docking.Commands;
using Microsoft.Xaml.Behaviors;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Docking.ContextMenus
{
    internal static class ContextMenuItemTextBoxFactory
    {
        /// <summary>
        /// Returns a new brush on every read, whereas ErrorBrush is the shared Brushes.Red
        /// instance.
        /// </summary>
        public static Brush DefaultBrush => new SolidColorBrush(Color.FromRgb(0x50, 0x50, 0x52));
        public static Brush ErrorBrush => Brushes.Red;

        public static MenuItem Create(IScopedActiveViewModel viewModel, ICommand command, ContextMenu menu, string menuText)
        {
            var textBlock = new TextBlock
            {
                Text = menuText,
                Margin = new System.Windows.Thickness(0, 3, 5, 0)
            };

            // Starts from the view model's current title, and its border uses the default brush
            // until the command marks it as an error.
            var textBox = new TextBox
            {
                Text = viewModel.Title,
                Height = 20d,
                MaxWidth = 200,
                Margin = new System.Windows.Thickness(0, 1, 0, 0),
                Padding = new System.Windows.Thickness(2, 1, 0, 0),
                HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
                BorderBrush = DefaultBrush
            };

            var parameters = new RenameParameters(viewModel, menu, textBox);
            var action = new InvokeCommandAction
            {
                Command = command,
                CommandParameter = parameters
            };

            // The command runs on LostFocus, so the rename is applied when the user leaves the
            // box, not on every keystroke.
            var eventTrigger = new EventTrigger { EventName = nameof(TextBox.LostFocus) };
            eventTrigger.Actions.Add(action);

            Microsoft.Xaml.Behaviors.Interaction.GetTriggers(textBox).Add(eventTrigger);

            var container = new DockPanel
            {
                HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch
            };

            container.Children.Add(textBlock);
            container.Children.Add(textBox);

            return new MenuItem
            {
                Header = container,
                IsCheckable = false,
                IsEnabled = true
            };
        }
    }
}
