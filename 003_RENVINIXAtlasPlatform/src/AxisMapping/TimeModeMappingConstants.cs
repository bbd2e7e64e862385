/*
 * Holds the fixed identifier of the time mode mapping, which its registration reports.
 */
using System;

namespace RENVINIX.Atlas.Platform.AxisMapping
{
    public static class TimeModeMappingConstants
    {
        public static readonly Guid UniqueId = new Guid("{0e8cfc53-532a-4ba6-bb92-1601d57934bc}");
    }
}
