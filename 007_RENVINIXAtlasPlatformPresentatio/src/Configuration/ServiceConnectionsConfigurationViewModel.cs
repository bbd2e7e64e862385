/*
 * Exposes the single service authorization port setting for editing, stored under the General
 * category and ServiceConnections sub category.
 */
using RENVINIX.Atlas.Api.Configuration;
using RENVINIX.Atlas.Api.Presentation.ViewModels;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Configuration;
using RENVINIX.Atlas.Platform.Properties;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Configuration
{
    /// <summary>
    /// The view model for the Service Connections configuration.
    /// </summary>
    internal sealed class ServiceConnectionsConfigurationViewModel: ConfigurationViewModelBase, IServiceConnectionsConfigurationViewModel
    {
        #region Fields

        private int authorizationPort;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates a new <see cref="ServiceConnectionsConfigurationViewModel"/>.
        /// </summary>
        /// <param name="configurationService">The configuration service.</param>
        public ServiceConnectionsConfigurationViewModel(IConfigurationService configurationService): base(configurationService)
        {
            Initialise();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the authorization port.
        /// </summary>
        public int AuthorizationPort
        {
            get
            {
                return authorizationPort;
            }

            set
            {
                // The value is written to configuration before SetProperty updates the field, so a
                // write happens on every assignment, even of the current value.
                ConfigurationService.WriteValue(PlatformResources.SettingsCategoryGeneral, PlatformResources.SettingsSubCategoryServiceConnections, PlatformResources.ConfigurationServiceAuthorizationPort, value, false);
                SetProperty(ref authorizationPort, value);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Reads the specified configuration.
        /// </summary>
        protected override void LoadConfiguration()
        {
            // Loading fills the field directly through the out parameter, so unlike the setter it
            // neither writes the value back nor goes through SetProperty; a missing setting leaves
            // whatever value TryGetInt32Value assigns.
            ConfigurationService.TryGetInt32Value(PlatformResources.SettingsCategoryGeneral, PlatformResources.SettingsSubCategoryServiceConnections, PlatformResources.ConfigurationServiceAuthorizationPort, out authorizationPort);
        }

        #endregion
    }
}
