using RENVINIX.Atlas.Api.Data.Sessions;

namespace RENVINIX.Atlas.Api.Signals.Messages
{
    /// <summary>
    /// This messages sets the selection range, which is used for range based statistics.
    /// Setting EndTime == StartTime resets the selection to single cursor based.
    /// </summary>
    public sealed class TimeBaseMessage
    {
        /// <summary>
        /// Passing the same start and end time collapses the selection back to a single cursor
        /// point.
        /// </summary>
        public TimeBaseMessage(long startTime, long endTime, ICompositeSessionController? session = null)
        {
            this.StartTime = startTime;
            this.EndTime = endTime;
            this.Session = session;
        }

        /// <summary>
        /// Public mutable fields, so a receiver may change the range that later receivers see.
        /// </summary>
        public long EndTime;

        public long StartTime;

        /// <summary>
        /// When present, the containers responding to this message should translate StartTime and EndTime to refer to the given composite session's time space, rather than the primary session's.
        /// </summary>
        public ICompositeSessionController? Session { get; }
    }
}
