using System.Windows.Input;
using RENVINIX.Atlas.Api.Presentation.Commands;
using RENVINIX.Atlas.Api.Presentation.Dialogs;
using RENVINIX.Atlas.Api.Presentation.Views;
using RENVINIX.Atlas.Api.Presentation.Windows;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Dialogs;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.UserControls;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Properties;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Dialogs
{
    /// <summary>
    /// Folder picker: hosts a folder browser control and gives back the folder selected in it
    /// when the dialog is closed with OK.
    /// </summary>
    internal sealed class FolderBrowserDialogViewModel : MessageDialogViewModelBase, IFolderBrowserDialogViewModel
    {
        private bool showNewFolderButton = true;

        public FolderBrowserDialogViewModel(IViewFactory viewFactory)
        {
            this.FolderBrowserControlView = viewFactory.CreateView<IFolderBrowserControl>(PresentationResources.FolderBrowserControl);
            this.OkButtonCommand = new DelegateCommand<IWindow>(window => this.CloseWithResult(window, DialogResult.OK), _ => this.SelectedPath != null);
            this.NewFolderButtonCommand = new DelegateCommand(() => this.FolderBrowserControlViewModel?.CreateNewFolder());
        }

        public IFolderBrowserControl FolderBrowserControlView { get; }

        public ICommand NewFolderButtonCommand { get; }

        public ICommand OkButtonCommand { get; }

        /// <summary>
        /// The path of the folder selected in the browser, or null while nothing is selected.
        /// </summary>
        public string SelectedPath => this.FolderBrowserControlViewModel?.SelectedItem?.Path;

        public bool ShowNewFolderButton
        {
            get => this.showNewFolderButton;
            set => this.SetProperty(ref this.showNewFolderButton, value);
        }

        private IFolderBrowserControlViewModel FolderBrowserControlViewModel => this.FolderBrowserControlView?.DataContext as IFolderBrowserControlViewModel;

        public void Initialise(string defaultPath)
        {
            this.FolderBrowserControlViewModel?.Initialise(defaultPath);
        }
    }
}
