using RENVINIX.Atlas.Api.Configuration;
using RENVINIX.Atlas.Api.Presentation.ViewModels;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Dialogs;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Properties;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Dialogs
{
    /// <summary>
    /// One row of the database connections list: the connection's details and the icon and text of
    /// its latest check. A new row shows the check as running.
    /// </summary>
    internal sealed class DatabaseConnectionViewModel : ViewModelBase, IDatabaseConnectionViewModel
    {
        private const string FailedIconSource = "pack://application:,,,/RENVINIX.Atlas.Platform.Presentation.Wpf;component/Resources/red.ico";
        private const string SuccessIconSource = "pack://application:,,,/RENVINIX.Atlas.Platform.Presentation.Wpf;component/Resources/green.ico";
        private const string CheckingIconSource = "pack://application:,,,/RENVINIX.Atlas.Platform.Presentation.Wpf;component/Resources/blue.ico";

        private string statusIcon;
        private string statusMessage;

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
                    this.StatusIcon = SuccessIconSource;
                    this.StatusMessage = PresentationResources.DatabaseConnectionValid;
                    break;
                case ConnectionCheckState.SuccessReadOnly:
                    this.StatusIcon = SuccessIconSource;
                    this.StatusMessage = PresentationResources.ConnectionSuccessReadOnly;
                    break;
                case ConnectionCheckState.Fail:
                    this.StatusIcon = FailedIconSource;
                    this.StatusMessage = PresentationResources.DatabaseConnectionInvalid;
                    break;
                default:
                    this.StatusIcon = CheckingIconSource;
                    this.StatusMessage = PresentationResources.ConnectionChecking;
                    break;
            }
        }
    }
}
