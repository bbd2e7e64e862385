namespace RENVINIX.Atlas.Api.Data.Sessions
{
    /// <summary>
    /// Contains information about a LoadSessionsSummary event.
    /// </summary>
    public class LoadSessionSummaryEventArgs : SessionSummaryEventArgs
    {
        /// <summary>
        /// Initializes the event args.
        /// </summary>
        /// <param name="sessionSummary">The session summary about to be loaded.</param>
        /// <param name="setNumber">The set number of the session.</param>
        public LoadSessionSummaryEventArgs(ISessionSummary sessionSummary, int setNumber) : base(sessionSummary)
        {
            // The summary is kept by the base class; only the set number is added here, fixed by
            // the private setter.
            SetNumber = setNumber;
        }

        /// <summary>
        /// The set number of the session.
        /// </summary>
        public int SetNumber { get; private set; }
    }
}
