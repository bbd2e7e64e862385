/*
 * Exposes the HTTP, HTTPS and TCP port numbers of the automation service. Each port is stored in
 * the configuration service under the general category and the automation service subcategory,
 * with its own key. LoadConfiguration reads each port with TryGetInt32Value and assigns it through
 * its property. Each setter ignores an unchanged value; otherwise it stores the field, writes the
 * value back under the same keys and raises a change notification. The constructor calls the base
 * Initialise.
 */
using RENVINIX.Atlas.Api.Configuration;
using RENVINIX.Atlas.Api.Presentation.ViewModels;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Configuration;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Configuration
{
    internal sealed class AutomationConfigurationViewModel
        : ConfigurationViewModelBase, IAutomationConfigurationViewModel
    {
        public AutomationConfigurationViewModel(IConfigurationService configurationService)
            : base(configurationService)
        {
            Initialise();
        }

        #region ConfigurationViewModelBase Members

        protected override void LoadConfiguration()
        {
            // The return value of TryGetInt32Value is not checked, so the port becomes whatever
            // the out argument holds after the call, whether or not the lookup succeeded.
            var httpPortNumberTemp = 0;
            ConfigurationService.TryGetInt32Value(
                Platform.Properties.PlatformResources.ConfigurationGeneral,
                Platform.Properties.PlatformResources.ConfigurationSubCategoryAutomationService,
                Platform.Properties.PlatformResources.ConfigurationHttpPortNumber,
                out httpPortNumberTemp);
            // Assigning through the property writes a changed value back to the configuration
            // service. A value equal to the field, such as 0 on a new instance whose field is
            // still 0, causes no write and no notification.
            HttpPortNumber = httpPortNumberTemp;

            var httpsPortNumberTemp = 0;
            ConfigurationService.TryGetInt32Value(
                Platform.Properties.PlatformResources.ConfigurationGeneral,
                Platform.Properties.PlatformResources.ConfigurationSubCategoryAutomationService,
                Platform.Properties.PlatformResources.ConfigurationHttpsPortNumber,
                out httpsPortNumberTemp);
            HttpsPortNumber = httpsPortNumberTemp;

            var tcpPortNumberTemp = 0;
            ConfigurationService.TryGetInt32Value(
                Platform.Properties.PlatformResources.ConfigurationGeneral,
                Platform.Properties.PlatformResources.ConfigurationSubCategoryAutomationService,
                Platform.Properties.PlatformResources.ConfigurationTcpPortNumber,
                out tcpPortNumberTemp);
            TcpPortNumber = tcpPortNumberTemp;
        }

        #region Public Properties

        /// <summary>
        /// Backing fields start at 0, and the setters compare incoming values against them.
        /// </summary>
        private int httpPortNumber;

        private int httpsPortNumber;

        private int tcpPortNumber;

        public int HttpPortNumber
        {
            get => httpPortNumber;
            set
            {
                // Equality guard: setting 8080 twice writes and notifies only once.
                if (httpPortNumber == value)
                {
                    return;
                }
                httpPortNumber = value;
                // Writes under the same category, subcategory and key that LoadConfiguration
                // reads, so a saved value is found on the next load.
                ConfigurationService.WriteValue(
                        Platform.Properties.PlatformResources.ConfigurationGeneral,
                        Platform.Properties.PlatformResources.ConfigurationSubCategoryAutomationService,
                        Platform.Properties.PlatformResources.ConfigurationHttpPortNumber,
                        value);
                NotifyPropertyChanged(nameof(HttpPortNumber));
            }
        }

        public int HttpsPortNumber
        {
            get => httpsPortNumber;
            set
            {
                if (httpsPortNumber == value)
                {
                    return;
                }
                httpsPortNumber = value;
                ConfigurationService.WriteValue(
                        Platform.Properties.PlatformResources.ConfigurationGeneral,
                        Platform.Properties.PlatformResources.ConfigurationSubCategoryAutomationService,
                        Platform.Properties.PlatformResources.ConfigurationHttpsPortNumber,
                        value);
                NotifyPropertyChanged(nameof(HttpsPortNumber));
            }
        }

        /// <summary>
        /// Follows the same pattern as the HTTP and HTTPS ports, using the TCP port key.
        /// </summary>
        public int TcpPortNumber
        {
            get => tcpPortNumber;

            set
            {
                if (tcpPortNumber == value)
                {
                    return;
                }

                tcpPortNumber = value;
                ConfigurationService.WriteValue(
                        Platform.Properties.PlatformResources.ConfigurationGeneral,
                        Platform.Properties.PlatformResources.ConfigurationSubCategoryAutomationService,
                        Platform.Properties.PlatformResources.ConfigurationTcpPortNumber,
                        value);
                NotifyPropertyChanged(nameof(TcpPortNumber));
            }
        }

        #endregion Public Properties

        #endregion ConfigurationViewModelBase Members
    }
}
