/*
 * Describes the time mode mapping for registration: a localized display name, the fixed identifier
 * from TimeModeMappingConstants, and TimeModeMapping as the type to create.
 */
using RENVINIX.Atlas.Api.AxisMapping;
using RENVINIX.Atlas.Platform.Interfaces.AxisMapping;
using RENVINIX.Atlas.Platform.Properties;
using System;

namespace RENVINIX.Atlas.Platform.AxisMapping
{
    internal class TimeModeMappingRegistration : ITimeModeMappingRegistration
    {
        public string Name => PlatformResources.TimeModeMappingName;

        public Guid UniqueId => TimeModeMappingConstants.UniqueId;

        public Type XAxisMappingType => typeof(TimeModeMapping);
    }
}
