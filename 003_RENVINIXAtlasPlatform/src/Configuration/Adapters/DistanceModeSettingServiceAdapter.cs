/*
 * Forwards distance mode mapping updates to a distance mode setting service. The service is
 * created through ServicesFactory on the first update and reused for all later ones.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using RENVINIX.Atlas.Platform.Interfaces.Configuration;
using MESL.SqlRace.Domain.Services;

namespace RENVINIX.Atlas.Platform.Configuration.Adapters
{
    [ExcludeFromCodeCoverage]
    internal sealed class DistanceModeSettingServiceAdapter : IDistanceModeSettingServiceAdapter
    {
        public void UpdateDistanceModeMapping(string newParameterIdentifier)
        {
            service.Value.UpdateDistanceModeMapping(newParameterIdentifier);
        }

        private static IDistanceModeSettingService CreateService()
        {
            return ServicesFactory.Instance.CreateDistanceModeSettingService();
        }

        /// <summary>
        /// Lazy&lt;T&gt;'s default thread-safe mode runs CreateService at most once, even when the
        /// first calls arrive concurrently.
        /// </summary>
        private readonly Lazy<IDistanceModeSettingService> service = new Lazy<IDistanceModeSettingService>(CreateService);
    }
}
