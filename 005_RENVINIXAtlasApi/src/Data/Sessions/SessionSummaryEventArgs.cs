using System;

namespace RENVINIX.Atlas.Api.Data.Sessions
{
    /// <summary>
    /// Contains arguments for the SessionSummary events.  Gets <see cref="ISessionSummary"/>.
    /// </summary>
    public class SessionSummaryEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes the event args.
        /// </summary>
        /// <param name="sessionSummary">The session summary that triggered the event.</param>
        public SessionSummaryEventArgs(ISessionSummary sessionSummary)
        {
            // Stored as given; the live and load summary args pass their summary through this
            // constructor.
            SessionSummary = sessionSummary;
        }

        /// <summary>
        /// The session summary that triggerd the event.
        /// </summary>
        public ISessionSummary SessionSummary { get; private set; }
    }
}
