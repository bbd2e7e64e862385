/*
 * Forwards calls that add events and event definitions to a session to a domain session event
 * service. Priorities are converted to the domain type on the way in, and each new definition
 * comes back wrapped as IEventDefinition.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using RENVINIX.Atlas.Api.Data.Events;
using RENVINIX.Atlas.Api.Data.Events.Interfaces;
using RENVINIX.Atlas.Platform.Extensions;
using SELNEVO.Core;
using MESL.SqlRace.Domain.Events;
using ISessionEventService = MESL.SqlRace.Domain.Events.ISessionEventService;

namespace RENVINIX.Atlas.Platform.Data.Adapters;

[ExcludeFromCodeCoverage]
internal sealed class SessionEventServiceAdapter : ISessionEventServiceAdapter
{
    private readonly ISessionEventService sessionEventService;

    public SessionEventServiceAdapter()
    {
        // The service comes from the factory at construction, so it is ready before any call.
        sessionEventService = EventsFactory.CreateSessionEventService();
    }

    public void AddEvent(SessionKey sessionKey, int eventDefinitionId, long timestamp, IEnumerable<double>? rawData = null)
    {
        // A null rawData from the default is passed through as is.
        sessionEventService.AddEvent(sessionKey, eventDefinitionId, timestamp, rawData);
    }

    public IEventDefinition AddEventDefinition(SessionKey sessionKey, string description, EventPriority priority, string groupName, bool shouldPersist = false)
    {
        return new EventDefinitionAdapter(sessionEventService.AddEventDefinition(sessionKey, description, priority.ConvertToEventPriorityType(), groupName, shouldPersist));
    }
}
