/*
 * Translates event priorities between the Atlas API enum and the SqlRace enum in both directions;
 * the two mappings are not exact inverses, as the default cases show.
 */
using SELNEVO.Core;
using MESL.SqlRace.Enumerators;

namespace RENVINIX.Atlas.Platform.Extensions
{
    internal static class EventExtensions
    {
        /// <summary>
        /// Returns the SqlRace version of this priority type.
        /// </summary>
        public static EventPriorityType ConvertToEventPriorityType(this Api.Data.Events.EventPriority priority)
        {
            switch (priority)
            {
                case Api.Data.Events.EventPriority.High:
                    return EventPriorityType.High;
                case Api.Data.Events.EventPriority.Critical:
                    return EventPriorityType.Critical;
                case Api.Data.Events.EventPriority.Normal:
                    return EventPriorityType.Normal;
                // Any Atlas priority not listed, Auxiliary and Unknown included, becomes SqlRace
                // Unknown, so Auxiliary does not survive a round trip through SqlRace.
                default:
                    return EventPriorityType.Unknown;
            }
        }

        /// <summary>
        /// Returns the Atlas version of this priority type.
        /// </summary>
        public static Api.Data.Events.EventPriority ConvertToEventPriority(this EventPriorityType sqlRacePriority)
        {
            switch (sqlRacePriority)
            {
                case EventPriorityType.Unknown:
                    return Api.Data.Events.EventPriority.Unknown;
                case EventPriorityType.Normal:
                    return Api.Data.Events.EventPriority.Normal;
                case EventPriorityType.Critical:
                    return Api.Data.Events.EventPriority.Critical;
                case EventPriorityType.High:
                    return Api.Data.Events.EventPriority.High;
                // Any SqlRace value outside these four falls to Auxiliary rather than Unknown;
                // only SqlRace Unknown maps to Atlas Unknown.
                default:
                    return Api.Data.Events.EventPriority.Auxiliary;
            }
        }
    }
}
