using System;
using RENVINIX.Atlas.Api.Data.Events;

namespace RENVINIX.Atlas.Api.Data.Sessions
{
    /// <summary>
    /// Provides information about a NewSessionEventData event
    /// </summary>
    public sealed class SessionEventDataEventArgs : EventArgs
    {
        /// <summary>
        /// Intitializes the event args.
        /// </summary>
        /// <param name="sessionController">The session controller</param>
        /// <param name="eventData">The session event data</param>
        public SessionEventDataEventArgs(ISessionController sessionController, IEventData eventData)
        {
            // Both values are stored as given, with no null check, and cannot be changed outside
            // this class.
            SessionController = sessionController;
            EventData = eventData;
        }

        /// <summary>
        /// The event data.
        /// </summary>
        public IEventData EventData { get; private set; }

        /// <summary>
        /// The session controller.
        /// </summary>
        public ISessionController SessionController { get; private set; }
    }
}
