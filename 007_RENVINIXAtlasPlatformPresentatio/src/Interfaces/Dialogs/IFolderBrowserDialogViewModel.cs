/*
 * Message dialog view model wrapping a folder browser control. Initialise takes a default path,
 * the selected path is read-only, a flag shows a new folder button, and an OK command is exposed.
 */
using System.Windows.Input;
using RENVINIX.Atlas.Api.Presentation.Commands;
using RENVINIX.Atlas.Api.Presentation.ViewModels;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.UserControls;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Dialogs
{
    internal interface IFolderBrowserDialogViewModel : IMessageDialogViewModel
    {
        IFolderBrowserControl FolderBrowserControlView { get; }
        ICommand OkButtonCommand { get; }
        string SelectedPath { get; }
        bool ShowNewFolderButton { get; set; }

        void Initialise(string defaultPath);
    }
}
