/*
 * Adds events and event definitions to sessions through an adapter, given either a session key or
 * a composite session key plus a timestamp. For a composite key, FindSession looks up the
 * composite session through the session service and picks the first member session whose time span
 * contains the timestamp. The call is then forwarded with that session's key. When no session
 * matches, the composite overloads return false or null and do not call the adapter.
 */
using System.Collections.Generic;
using System.Linq;
using RENVINIX.Atlas.Api.Data;
using RENVINIX.Atlas.Api.Data.Events;
using RENVINIX.Atlas.Api.Data.Events.Interfaces;
using RENVINIX.Atlas.Api.Data.Sessions;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Platform.Data.Events
{
    internal sealed class SessionEventService : ISessionEventService
    {
        public SessionEventService(ISessionEventServiceAdapter sessionEventServiceAdapter, ISessionService sessionService)
        {
            this.sessionEventServiceAdapter = sessionEventServiceAdapter;
            this.sessionService = sessionService;
        }

        public void AddEvent(SessionKey sessionKey, int eventDefinitionId, long timestamp, IEnumerable<double> rawData = null)
        {
            this.sessionEventServiceAdapter.AddEvent(sessionKey, eventDefinitionId, timestamp, rawData);
        }

        public bool AddEvent(CompositeSessionKey compositeSessionKey, int eventDefinitionId, long timestamp, IEnumerable<double> rawData = null)
        {
            var sessionController = FindSession(compositeSessionKey, timestamp);
            if (sessionController == null)
            {
                return false;
            }

            this.sessionEventServiceAdapter.AddEvent(sessionController.Key, eventDefinitionId, timestamp, rawData);
            return true;
        }

        /// <summary>
        /// The timestamp only selects the target session and is not passed on to the adapter.
        /// </summary>
        public IEventDefinition AddEventDefinition(CompositeSessionKey compositeSessionKey, long timestamp, string description, string groupName, EventPriority priority, bool shouldPersist = false)
        {
            var sessionController = FindSession(compositeSessionKey, timestamp);
            if (sessionController == null)
            {
                return null;
            }

            return this.sessionEventServiceAdapter.AddEventDefinition(sessionController.Key, description, priority, groupName, shouldPersist);
        }

        public IEventDefinition AddEventDefinition(SessionKey sessionKey, string description, string groupName, EventPriority priority, bool shouldPersist = false)
        {
            return this.sessionEventServiceAdapter.AddEventDefinition(sessionKey, description, priority, groupName, shouldPersist);
        }

        private ISessionController FindSession(CompositeSessionKey compositeSessionKey, long timestamp)
        {
            // The container is found by the composite key, then the matching composite session
            // inside it is found by that same key.
            var compositeSessionController = this.sessionService.GetCompositeSessionContainerController(compositeSessionKey)
                .CompositeSessions.FirstOrDefault(a => a.Key == compositeSessionKey);

            if (compositeSessionController == null)
            {
                return null;
            }

            foreach (var sessionController in compositeSessionController.SessionControllers)
            {
                // Both bounds are inclusive, so a timestamp equal to one session's EndTime and the
                // next session's StartTime goes to whichever comes first in SessionControllers.
                if (timestamp >= sessionController.StartTime && timestamp <= sessionController.EndTime)
                {
                    return sessionController;
                }
            }

            return null;
        }

        private readonly ISessionEventServiceAdapter sessionEventServiceAdapter;

        private readonly ISessionService sessionService;

    }
}
