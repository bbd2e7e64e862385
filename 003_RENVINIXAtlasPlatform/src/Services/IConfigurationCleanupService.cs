using RENVINIX.Atlas.Platform.Configuration;
using RENVINIX.Atlas.Platform.Extensions;

namespace RENVINIX.Atlas.Platform.Services
{
    interface IConfigurationCleanupService
    {
        /// <summary>
        /// Cleans up the configuration if required.
        /// </summary>
        bool Cleanup(ApplicationConfigurationSection configuration);
    }
}
