/*
 * Returns read-only lists of SessionEventItem for a composite session, either for the whole
 * session or limited by startTime and endTime. It also exposes the SessionEventDataProcessed and
 * SessionEventDataUpdated events, which carry SessionEventDataArgs.
 */
using SELNEVO.Core;
using System.Collections.Generic;

namespace RENVINIX.Atlas.Api.Data.Events.Interfaces
{
    public interface IEventDataProvider
    {
        event System.EventHandler<SessionEventDataArgs> SessionEventDataProcessed;
        event System.EventHandler<SessionEventDataArgs> SessionEventDataUpdated;

        IReadOnlyList<SessionEventItem> GetSortedEventDataForCompositeSession(CompositeSessionKey compositeSessionKey, long startTime, long endTime);
        IReadOnlyList<SessionEventItem> GetSortedEventDataForCompositeSession(CompositeSessionKey compositeSessionKey);
    }
}
