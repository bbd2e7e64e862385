using RENVINIX.Atlas.Api.Data.DataSource;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Dialogs;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Properties;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Dialogs
{
    /// <summary>
    /// One row of the indexed folders list: the folder and the icon and text of its latest check.
    /// </summary>
    internal sealed class IndexedFolderViewModel : ConnectionCheckViewModelBase, IIndexedFolderViewModel
    {
        public IndexedFolderViewModel(IFolderDataSource folderDataSource)
        {
            this.FolderDataSource = folderDataSource;
            this.SetState(ConnectionCheckState.Checking);
        }

        public IFolderDataSource FolderDataSource { get; }

        public string FriendlyName => this.FolderDataSource.FriendlyName;

        public string Path => this.FolderDataSource.Path;

        public void SetState(ConnectionCheckState state) => this.ShowState(state, PresentationResources.DatabaseConnectionValid, string.Empty);
    }
}
