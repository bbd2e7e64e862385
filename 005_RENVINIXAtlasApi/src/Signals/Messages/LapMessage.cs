using RENVINIX.Atlas.Api.Data.Sessions;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Api.Signals.Messages
{
    /// <summary>
    /// The lap is identified by both its id and the session key of the session that holds it,
    /// because ids alone may repeat across sessions.
    /// </summary>
    public sealed class LapMessage
    {
        public LapMessage(int lapId, SessionKey sessionKey, ICompositeSessionController? session = null)
        {
            this.LapId = lapId;
            this.SessionKey = sessionKey;
            this.Session = session;
        }

        public int LapId { get; }

        /// <summary>
        /// If null, the control container that received the message should set selected lap to the lap with the correct lap number from the primary session.
        /// Otherwise, the container should find the lap with the selected identifier in the composite session.
        /// </summary>
        public ICompositeSessionController? Session { get; }

        /// <summary>
        /// Source session containing this lap.
        /// </summary>
        public SessionKey SessionKey { get; }
    }
}
