/*
 * Read-only bundle that a rename command receives as its parameter. It carries the view model
 * whose title is being edited, the context menu that hosts the editor, and the text box holding
 * the new title.
 */
using RENVINIX.Atlas.Api.Presentation.ViewModels;
using System.Windows.Controls;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Docking.Commands
{
    internal sealed class RenameParameters
    {
        public RenameParameters(IScopedActiveViewModel viewModel, ContextMenu menu, TextBox textBox)
        {
            ViewModel = viewModel;
            ContextMenu = menu;
            TextBox = textBox;
        }

        public ContextMenu ContextMenu { get; private set; }
        public IScopedActiveViewModel ViewModel { get; private set; }
        public TextBox TextBox { get; private set; }
    }
}
