using RENVINIX.Atlas.Api.Data.Sessions;

namespace RENVINIX.Atlas.Api.Data.Sessions
{
    /// <summary>
    /// Contains arguments for the LiveSessionSummary events.  Gets <see cref="LiveSessionSummaryReason"/> and <see cref="ISessionSummary"/>.
    /// </summary>
    public sealed class LiveSessionSummaryEventArgs : SessionSummaryEventArgs
    {
        /// <summary>
        /// Initializes the event args.
        /// </summary>
        /// <param name="sessionSummary">The session summary that triggered the event.</param>
        /// <param name="reason">The reason the live session summary event.</param>
        public LiveSessionSummaryEventArgs(ISessionSummary sessionSummary, LiveSessionSummaryReason reason) : base(sessionSummary)
        {
            // The summary is stored by the base class; this type adds only the reason, which is
            // fixed once constructed.
            Reason = reason;
        }

        /// <summary>
        /// The reason for the live session summary event.
        /// </summary>
        public LiveSessionSummaryReason Reason { get; }
    }
}
