using System;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Api.Data.Sessions
{
    /// <summary>
    /// Event args for <see cref="ISessionSummariesManager.SessionNotAvailable"/>.
    /// </summary>
    public sealed class SessionNotAvailableEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes the event args.
        /// </summary>
        public SessionNotAvailableEventArgs(SessionKey sessionKey)
        {
            // Only the key is carried; it is get-only and set once here.
            SessionKey = sessionKey;
        }

        /// <summary>
        /// The session key of the unvailable session.
        /// </summary>
        public SessionKey SessionKey { get; }
    }
}
