/*
 * Maps event priority flags to a marker colour, with the highest priority present deciding the
 * result.
 */
using RENVINIX.Atlas.Api.Core;
using RENVINIX.Atlas.Api.Extensions;

namespace RENVINIX.Atlas.Api.Data.Events
{
    public static class EventPriorityFlagExtension
    {
        /// <summary>
        /// Fixed colours shared by every call, one per priority level.
        /// </summary>
        private static readonly AtlasColor ColorEventMarkerDebug = new(255, 255, 255, 0);

        private static readonly AtlasColor ColorEventMarkerHigh = new(255, 255, 0, 0);

        private static readonly AtlasColor ColorEventMarkerLow = new(255, 0, 255, 0);

        private static readonly AtlasColor ColorEventMarkerMedium = new(255, 30, 144, 255);

        public static AtlasColor ToAtlasColor(this EventPriorities.EventPriorityFlags eventPriorityFlags)
        {
            // The checks run from highest to lowest, so a value with both High and Low set gets
            // the High colour.
            if (eventPriorityFlags.HasFlag(EventPriorities.EventPriorityFlags.High))
            {
                return ColorEventMarkerHigh;
            }

            if (eventPriorityFlags.HasFlag(EventPriorities.EventPriorityFlags.Medium))
            {
                return ColorEventMarkerMedium;
            }

            if (eventPriorityFlags.HasFlag(EventPriorities.EventPriorityFlags.Low))
            {
                return ColorEventMarkerLow;
            }

            if (eventPriorityFlags.HasFlag(EventPriorities.EventPriorityFlags.Debug))
            {
                return ColorEventMarkerDebug;
            }

            if (eventPriorityFlags.HasFlag(EventPriorities.EventPriorityFlags.None))
            {
                // Transparent, so nothing visible is drawn for this case.
                return AtlasColors.Transparent;
            }

            // default to... high? as long as we don't have enough programming bugs
            // to idiosyncrasize our flags or extension method(s)
            return ColorEventMarkerHigh;
        }
    }
}
