/*
 * Supplies the local port used for service authorization. Start runs when the container starts
 * this IStartable component and registers the default port with the configuration service.
 * GetAuthorizationPort reads the configured value and uses the default instead if the value is
 * missing or outside 1 to 65535.
 */
using System;

using Autofac;

using RENVINIX.Atlas.Api.Configuration;
using RENVINIX.Atlas.Platform.Interfaces.Data.DataSource;
using RENVINIX.Atlas.Platform.Properties;

namespace RENVINIX.Atlas.Platform.Data.DataSource
{
    internal sealed class ServiceConnectionsSettingsProvider : IServiceConnectionsSettingsProvider, IStartable
    {
        /// <summary>
        /// Both the value registered in Start and the fallback in GetAuthorizationPort.
        /// </summary>
        private const int DefaultAuthorizationPort = 59511;
        private const int MinPort = 1;
        private const int MaxPort = 65535;

        private readonly IConfigurationService configurationService;

        public ServiceConnectionsSettingsProvider(IConfigurationService configurationService)
        {
            this.configurationService = configurationService ?? throw new ArgumentNullException(nameof(configurationService));
        }

        public void Start()
        {
            configurationService.RegisterDefaultValue(PlatformResources.SettingsCategoryGeneral, PlatformResources.SettingsSubCategoryServiceConnections, PlatformResources.ConfigurationServiceAuthorizationPort, DefaultAuthorizationPort, true);
        }

        public int GetAuthorizationPort()
        {
            // A missing value, 0 or 70000 all give 59511; a stored 8080 is returned unchanged.
            if (!configurationService.TryGetInt32Value(PlatformResources.SettingsCategoryGeneral, PlatformResources.SettingsSubCategoryServiceConnections, PlatformResources.ConfigurationServiceAuthorizationPort, out var port) || port < MinPort || port > MaxPort)
            {
                port = DefaultAuthorizationPort;
            }
            return port;
        }
    }
}
