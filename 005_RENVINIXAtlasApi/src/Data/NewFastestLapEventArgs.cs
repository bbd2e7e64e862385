using System;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Api.Data
{
    /// <summary>
    /// Defines event arguments when notification of the arrival of a new fastest lap.
    /// </summary>
    public sealed class NewFastestLapEventArgs : EventArgs
    {
        /// <summary>
        /// Carries the session and its new fastest lap.
        /// </summary>
        public NewFastestLapEventArgs(SessionKey sessionKey, ILap lap)
        {
            this.SessionKey = sessionKey;
            this.Lap = lap;
        }

        public ILap Lap { get; private set; }

        public SessionKey SessionKey { get; private set; }
    }
}
