using System;

namespace RENVINIX.Atlas.Api.Data.Sessions
{
    /// <summary>
    /// Provides information about a <see cref="SessionRemovedEvent" />.
    /// </summary>
    public sealed class SessionRemovedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes the event args.
        /// </summary>
        /// <param name="sessionController">The session that was removed.</param>
        public SessionRemovedEventArgs(ISessionController sessionController)
        {
            // Stored as given, with no null check; the private setter keeps it fixed once
            // constructed.
            SessionController = sessionController;
        }

        /// <summary>
        /// The session that was removed.
        /// </summary>
        public ISessionController SessionController { get; private set; }
    }
}
