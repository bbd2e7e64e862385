/*
 * Adds event definitions and events by SessionKey or CompositeSessionKey. AddEvent takes the int
 * id that an IEventDefinition exposes as EventDefinitionId, so a definition comes first. Only the
 * composite AddEvent returns bool, and only the composite AddEventDefinition takes a timestamp.
 */
using SELNEVO.Core;

using System.Collections.Generic;

namespace RENVINIX.Atlas.Api.Data.Events.Interfaces
{
    public interface ISessionEventService
    {
        void AddEvent(SessionKey sessionKey, int eventDefinitionId, long timestamp, IEnumerable<double> rawData = null);
        bool AddEvent(CompositeSessionKey compositeSessionKey, int eventDefinitionId, long timestamp, IEnumerable<double> rawData = null);
        IEventDefinition AddEventDefinition(CompositeSessionKey compositeSessionKey, long timestamp, string description, string groupName, EventPriority priority, bool shouldPersist = false);
        IEventDefinition AddEventDefinition(SessionKey sessionKey, string description, string groupName, EventPriority priority, bool shouldPersist = false);
    }
}
