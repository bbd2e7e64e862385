using System;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Api.Data.Sessions
{
    /// <summary>
    /// Provides information about a <see cref="SessionDetailChangedEvent" />.
    /// </summary>
    public sealed class SessionDetailChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes the event args.
        /// </summary>
        /// <param name="sessionKey">The session key of the session that had it's detail values changed.</param>
        /// <param name="name">The name of the session details.</param>
        /// <param name="value">The value of the session details.</param>
        public SessionDetailChangedEventArgs(SessionKey sessionKey, string name, string value)
        {
            // One event carries a single name and value pair. All three values are get-only and
            // stored as given, with no null check on the strings.
            SessionKey = sessionKey;
            Name = name;
            Value = value;
        }

        /// <summary>
        /// The name of the details that had their value changed.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// The session key of the <see cref="ISessionController" /> that had it's details changed.
        /// </summary>
        public SessionKey SessionKey { get; }

        /// <summary>
        /// The new value of the session details.
        /// </summary>
        public string Value { get; }
    }
}
