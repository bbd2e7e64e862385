using System;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Api.Data
{
    /// <summary>
    /// Defines event arguments when notification of a primary session change.
    /// </summary>
    public sealed class PrimarySessionChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Carries the key of the session that is now primary.
        /// </summary>
        public PrimarySessionChangedEventArgs(SessionKey sessionKey)
        {
            this.SessionKey = sessionKey;
        }

        public SessionKey SessionKey { get; private set; }
    }
}
