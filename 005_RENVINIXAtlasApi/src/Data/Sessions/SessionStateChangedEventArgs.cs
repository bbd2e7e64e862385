using System;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Api.Data.Sessions
{
    /// <summary>
    /// Provides information about a <see cref="SessionStateChanged" /> event.
    /// </summary>
    public sealed class SessionStateChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes the event args.
        /// </summary>
        /// <param name="newState">The new state of the session.</param>
        /// <param name="sessionKey">The session key of the session that changed states.</param>
        public SessionStateChangedEventArgs(SessionState newState, SessionKey sessionKey)
        {
            // Assigned in a different order from the parameters, which has no effect since both
            // are plain stores. Only the new state is carried.
            SessionKey = sessionKey;
            NewState = newState;
        }

        /// <summary>
        /// The new state of the session.
        /// </summary>
        public SessionState NewState { get; private set; }

        /// <summary>
        /// The session key of the session that changed states.
        /// </summary>
        public SessionKey SessionKey { get; private set; }
    }
}
