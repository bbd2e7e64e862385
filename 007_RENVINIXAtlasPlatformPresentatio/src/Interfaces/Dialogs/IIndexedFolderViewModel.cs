/*
 * Wraps one indexed folder data source with a status icon and message; SetState takes a connection
 * check state.
 */
using RENVINIX.Atlas.Api.Data.DataSource;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Dialogs
{
    internal interface IIndexedFolderViewModel
    {
        IFolderDataSource FolderDataSource { get; }

        string StatusIcon { get; }
        string StatusMessage { get; }

        void SetState(ConnectionCheckState state);
    }
}
