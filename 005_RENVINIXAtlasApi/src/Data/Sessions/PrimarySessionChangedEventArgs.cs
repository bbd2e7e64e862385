using System;
using RENVINIX.Atlas.Api.Core.Sessions;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Api.Data.Sessions
{
    /// <summary>
    /// Provides information about a <see cref="PrimarySessionChanged" /> event.
    /// </summary>
    public sealed class PrimarySessionChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes the event args.
        /// </summary>
        /// <param name="compositeSessionController">The composite session controller that was changed.</param>
        /// <param name="sessionKey">The new primary session key of the <paramref name="compositeSessionController" />.</param>
        public PrimarySessionChangedEventArgs(ICompositeSessionController compositeSessionController, SessionKey sessionKey)
        {
            // The key names the controller's new primary session; the key of the previous primary
            // session is not carried.
            CompositeSessionController = compositeSessionController;
            SessionKey = sessionKey;
        }

        /// <summary>
        /// Initializes the event args when the sender is not a controller; CompositeSessionController
        /// is then null.
        /// </summary>
        /// <param name="sessionKey">The new primary session key.</param>
        public PrimarySessionChangedEventArgs(SessionKey sessionKey) : this(null, sessionKey)
        {
        }

        /// <summary>
        /// The composite session controller that had the primary session changed.
        /// </summary>
        public ICompositeSessionController CompositeSessionController { get; private set; }

        /// <summary>
        /// The new session key of primary session.
        /// </summary>
        public SessionKey SessionKey { get; private set; }
    }
}
