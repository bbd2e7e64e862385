using RENVINIX.Atlas.Api.Data.Sessions;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Api.Signals.Messages
{
    public sealed class LapsMessage
    {
        /// <summary>
        /// The start and end laps each carry their own session key, so a range may begin in one
        /// source session and end in another.
        /// </summary>
        public LapsMessage(int startLapId, SessionKey startLapSessionKey, int endLapId, SessionKey endLapSessionKey, ICompositeSessionController? session = null)
        {
            this.StartLapId = startLapId;
            this.EndLapId = endLapId;
            this.StartLapSessionKey = startLapSessionKey;
            this.EndLapSessionKey = endLapSessionKey;
            this.Session = session;
        }

        public int EndLapId { get; }

        /// <summary>
        /// Source session containing the end lap.
        /// </summary>
        public SessionKey EndLapSessionKey { get; }

        /// <summary>
        /// If null, the control container that received the message should set start and end laps to the laps with the correct lap number from the primary session.
        /// Otherwise, the container should find the laps with the selected identifiers in the composite session.
        /// </summary>
        public ICompositeSessionController? Session { get; }

        public int StartLapId { get; }

        /// <summary>
        /// Source session containing the start lap.
        /// </summary>
        public SessionKey StartLapSessionKey { get; }
    }
}
