/*
 * Signal pairing a session key with an identifier string, exposed read-only through SessionKey and
 * Identifer and stored unchecked.
 */
using SELNEVO.Core;

namespace RENVINIX.Atlas.Api.Signals
{
    public sealed class SessionIdentifierChanged : Core.Signals.SignalBase
    {
        public SessionIdentifierChanged(SessionKey sessionKey, string identifier)
        {
            Identifer = identifier;
            SessionKey = sessionKey;
        }
        public SessionKey SessionKey { get; }
        public string Identifer { get; }
    }
}
