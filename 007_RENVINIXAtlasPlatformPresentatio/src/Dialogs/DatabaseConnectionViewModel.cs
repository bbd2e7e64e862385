using RENVINIX.Atlas.Api.Configuration;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Dialogs;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Properties;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Dialogs
{
    /// <summary>
    /// One row of the database connections list: the connection's details and the icon and text of
    /// its latest check. A new row shows the check as running.
    /// </summary>
    internal sealed class DatabaseConnectionViewModel : ConnectionCheckViewModelBase, IDatabaseConnectionViewModel
    {
        public DatabaseConnectionViewModel(IDatabaseConnection databaseConnection)
        {
            this.DatabaseConnection = databaseConnection;
            this.SetState(ConnectionCheckState.Checking);
        }

        public IDatabaseConnection DatabaseConnection { get; }

        public string DatabaseName => this.DatabaseConnection.DatabaseName;

        public string FriendlyName => this.DatabaseConnection.FriendlyName;

        public string RootPath => this.DatabaseConnection.RootPath;

        public string ServerName => this.DatabaseConnection.ServerName;

        public void SetState(ConnectionCheckState state) => this.ShowState(state, PresentationResources.ConnectionSuccessReadOnly, PresentationResources.ConnectionChecking);
    }
}
