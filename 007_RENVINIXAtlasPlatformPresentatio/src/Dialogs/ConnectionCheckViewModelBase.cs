using RENVINIX.Atlas.Api.Presentation.ViewModels;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Dialogs;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Properties;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Dialogs
{
    /// <summary>
    /// A row of a connections list: the icon and text of its latest check.
    /// </summary>
    internal abstract class ConnectionCheckViewModelBase : ViewModelBase
    {
        private const string FailedIconSource = "pack://application:,,,/RENVINIX.Atlas.Platform.Presentation.Wpf;component/Resources/red.ico";
        private const string SuccessIconSource = "pack://application:,,,/RENVINIX.Atlas.Platform.Presentation.Wpf;component/Resources/green.ico";
        private const string CheckingIconSource = "pack://application:,,,/RENVINIX.Atlas.Platform.Presentation.Wpf;component/Resources/blue.ico";

        private string statusIcon;
        private string statusMessage;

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

        /// <summary>
        /// Shows a check's state, with the row's own texts for a read-only success and a running check.
        /// </summary>
        protected void ShowState(ConnectionCheckState state, string readOnlyMessage, string checkingMessage)
        {
            switch (state)
            {
                case ConnectionCheckState.Success:
                    this.StatusIcon = SuccessIconSource;
                    this.StatusMessage = PresentationResources.DatabaseConnectionValid;
                    break;
                case ConnectionCheckState.SuccessReadOnly:
                    this.StatusIcon = SuccessIconSource;
                    this.StatusMessage = readOnlyMessage;
                    break;
                case ConnectionCheckState.Fail:
                    this.StatusIcon = FailedIconSource;
                    this.StatusMessage = PresentationResources.DatabaseConnectionInvalid;
                    break;
                default:
                    this.StatusIcon = CheckingIconSource;
                    this.StatusMessage = checkingMessage;
                    break;
            }
        }
    }
}
