using RENVINIX.Atlas.Api.Data.DataSource;
using RENVINIX.Atlas.Api.Presentation.ViewModels;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Dialogs;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Properties;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Dialogs
{
    /// <summary>
    /// One row of the indexed folders list: the folder and the icon and text of its latest check.
    /// </summary>
    internal sealed class IndexedFolderViewModel : ViewModelBase, IIndexedFolderViewModel
    {
        private const string FailedIconSource = "pack://application:,,,/RENVINIX.Atlas.Platform.Presentation.Wpf;component/Resources/red.ico";
        private const string SuccessIconSource = "pack://application:,,,/RENVINIX.Atlas.Platform.Presentation.Wpf;component/Resources/green.ico";
        private const string CheckingIconSource = "pack://application:,,,/RENVINIX.Atlas.Platform.Presentation.Wpf;component/Resources/blue.ico";

        private string statusIcon;
        private string statusMessage;

        public IndexedFolderViewModel(IFolderDataSource folderDataSource)
        {
            this.FolderDataSource = folderDataSource;
            this.SetState(ConnectionCheckState.Checking);
        }

        public IFolderDataSource FolderDataSource { get; }

        public string FriendlyName => this.FolderDataSource.FriendlyName;

        public string Path => this.FolderDataSource.Path;

        public string StatusIcon
        {
            get => this.statusIcon;
            private set => this.SetProperty(ref this.statusIcon, value);
        }

        public string StatusMessage
        {
            get => this.statusMessage;
            private set => this.SetProperty(ref this.statusMessage, value);
        }

        public void SetState(ConnectionCheckState state)
        {
            switch (state)
            {
                case ConnectionCheckState.Success:
                case ConnectionCheckState.SuccessReadOnly:
                    this.StatusIcon = SuccessIconSource;
                    this.StatusMessage = PresentationResources.DatabaseConnectionValid;
                    break;
                case ConnectionCheckState.Fail:
                    this.StatusIcon = FailedIconSource;
                    this.StatusMessage = PresentationResources.DatabaseConnectionInvalid;
                    break;
                default:
                    this.StatusIcon = CheckingIconSource;
                    this.StatusMessage = string.Empty;
                    break;
            }
        }
    }
}
