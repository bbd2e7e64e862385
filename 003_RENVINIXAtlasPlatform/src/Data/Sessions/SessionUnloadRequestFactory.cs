/*
 * Builds session unload requests and supplies the remove-set-with-last-session option from
 * configuration to the two overloads that take a composite session identifier. The option is
 * cached in a field, read once in the constructor and read again after every ConfigurationSaved
 * event. Requests created later therefore pick up the saved value, while requests already made
 * keep the value they were given. The overload taking only a container identifier does not pass
 * the option.
 */
using RENVINIX.Atlas.Api.Configuration;
using RENVINIX.Atlas.Api.Core.Sessions;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Data.Workflows;
using RENVINIX.Atlas.Platform.Data.Workflows;
using RENVINIX.Atlas.Platform.Properties;
using SELNEVO.Core;
using System;
using System.Diagnostics.CodeAnalysis;

namespace RENVINIX.Atlas.Platform.Data.Sessions
{
    [ExcludeFromCodeCoverage]
    internal sealed class SessionUnloadRequestFactory : ISessionUnloadRequestFactory
    {
        private readonly IConfigurationService configurationService;
        /// <summary>
        /// Filled by TryGetBooleanValue through its out parameter, using the general category and
        /// workbook keys from PlatformResources.
        /// </summary>
        private bool removeSetWithLastSession;

        public SessionUnloadRequestFactory(IConfigurationService configurationService)
        {
            this.configurationService = configurationService;
            this.configurationService.ConfigurationSaved += this.HandleConfigurationServiceConfigurationSaved;

            RefreshConfigurationSettings();
        }

        public ISessionUnloadRequest Create(CompositeSessionContainerIdentifier compositeSessionContainerInstanceIdentifier)
        {
            return new SessionUnloadRequest(compositeSessionContainerInstanceIdentifier);
        }

        public ISessionUnloadRequest Create(CompositeSessionContainerIdentifier compositeSessionContainerInstanceIdentifier,
            CompositeSessionContainerKey compositeSessionContainerKey,
            CompositeSessionIdentifier compositeSessionInstanceIdentifier,
            CompositeSessionKey compositeSessionKey)
        {
            return new SessionUnloadRequest(compositeSessionContainerInstanceIdentifier, compositeSessionContainerKey, compositeSessionInstanceIdentifier, compositeSessionKey, this.removeSetWithLastSession);
        }

        public ISessionUnloadRequest Create(CompositeSessionContainerIdentifier compositeSessionContainerInstanceIdentifier, CompositeSessionIdentifier compositeSessionInstanceIdentifier, SessionIdentifier sessionInstanceIdentifier)
        {
            return new SessionUnloadRequest(compositeSessionContainerInstanceIdentifier, compositeSessionInstanceIdentifier, sessionInstanceIdentifier, this.removeSetWithLastSession);
        }

        private void HandleConfigurationServiceConfigurationSaved(object sender, EventArgs e)
        {
            this.RefreshConfigurationSettings();
        }

        private void RefreshConfigurationSettings()
        {
            // The return value is ignored, so whatever the call writes to the out parameter
            // becomes the setting.
            this.configurationService.TryGetBooleanValue(PlatformResources.ConfigurationCategoryGeneral, PlatformResources.ConfigurationWorkbook, PlatformResources.ConfigurationRemoveSetWithLastSession, out this.removeSetWithLastSession);
        }
    }
}
