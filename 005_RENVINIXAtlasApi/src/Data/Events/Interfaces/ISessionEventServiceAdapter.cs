using SELNEVO.Core;

using System.Collections.Generic;

namespace RENVINIX.Atlas.Api.Data.Events.Interfaces
{
    /// <summary>
    /// This is the mid facet of the session event service used by the function core to create events while recording.
    /// </summary>
    public interface ISessionEventServiceAdapter
    {
        /// <summary>
        /// Parameter order differs from ISessionEventService: priority comes before group name.
        /// </summary>
        IEventDefinition AddEventDefinition(SessionKey sessionKey, string description, EventPriority priority, string groupName, bool shouldPersist = false);
        /// <summary>
        /// Raw data is optional and defaults to null.
        /// </summary>
        void AddEvent(SessionKey sessionKey, int eventDefinitionId, long timestamp, IEnumerable<double> rawData = null);
    }
}
