/*
 * UpdateFilter takes excluded definition names per string key, a priority and an invert flag.
 * Filtered items are fetched per composite session and time range. Because EventPriority is a
 * flags enum, combinations such as High | Medium, value 3, can be passed.
 */
using SELNEVO.Core;
using System.Collections.Generic;
using static RENVINIX.Atlas.Api.Data.Events.EventPriorities;

namespace RENVINIX.Atlas.Api.Data.Events.Interfaces
{
    public interface IEventFilterService
    {
        void UpdateFilter(IReadOnlyDictionary<string, ISet<string>> eventDefinitionsToExclude, EventPriority priority, bool invertFilter);

        event System.EventHandler<FilteredEventsAvailableEventArgs> FilteredEventsAvailable;

        IReadOnlyList<SessionEventItem> GetFilteredEventsForCompositeSession(CompositeSessionKey compositeSessionKey, long startTime, long endTime);
    }
}
