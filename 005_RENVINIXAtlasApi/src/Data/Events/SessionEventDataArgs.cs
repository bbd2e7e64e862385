/*
 * Event args that carry the session controller and, for single additions, the newly cached item.
 */
using System;
using RENVINIX.Atlas.Api.Data.Sessions;

namespace RENVINIX.Atlas.Api.Data.Events
{
    public class SessionEventDataArgs : EventArgs
    {
        public SessionEventDataArgs(ICompositeSessionController compositeSessionController, SessionEventItem newEventItem)
        {
            this.compositeSessionController = compositeSessionController;
            this.NewEventItem = newEventItem;
        }
        public ICompositeSessionController compositeSessionController { get; }

        /// <summary>
        /// Null when the event reports a bulk refetch rather than one added event.
        /// </summary>
        public SessionEventItem NewEventItem { get; }
    }
}
