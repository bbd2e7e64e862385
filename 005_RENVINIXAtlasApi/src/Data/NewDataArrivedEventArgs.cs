using System;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Api.Data
{
    /// <summary>
    /// Defines event arguments when notification of the arrival of new data.
    /// </summary>
    public sealed class NewDataArrivedEventArgs : EventArgs
    {
        /// <summary>
        /// Names the session and the parameter for which new data has arrived.
        /// </summary>
        public NewDataArrivedEventArgs(SessionKey sessionKey, string parameterIdentifier)
        {
            this.SessionKey = sessionKey;
            this.ParameterIdentifier = parameterIdentifier;
        }

        public string ParameterIdentifier { get; private set; }

        public SessionKey SessionKey { get; private set; }
    }
}
