using System;

namespace RENVINIX.Atlas.Api.Data.Sessions
{
    /// <summary>
    /// Provides information about a <see cref="SessionAddedEvent" />.
    /// </summary>
    public sealed class SessionAddedEventArgs : EventArgs
    {
        /// <summary>
        /// Intializes the event args.
        /// </summary>
        /// <param name="sessionController">The session controller of the session that was added.</param>
        public SessionAddedEventArgs(ISessionController sessionController)
        {
            // Stored as given, with no null check; the private setter keeps the controller fixed
            // once constructed.
            SessionController = sessionController;
        }

        /// <summary>
        /// The session controller of the session that was added.
        /// </summary>
        public ISessionController SessionController { get; private set; }
    }
}
