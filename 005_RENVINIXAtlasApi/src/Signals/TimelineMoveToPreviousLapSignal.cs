using RENVINIX.Atlas.Api.Core.Signals;

namespace RENVINIX.Atlas.Api.Signals
{
    /// <summary>
    /// Signal to set the timeline cursor to the previous lap.
    /// </summary>
    public sealed class TimelineMoveToPreviousLapSignal : SignalBase
    {
        /// <summary>
        /// Carries no payload; the move is relative to the current lap.
        /// </summary>
        public TimelineMoveToPreviousLapSignal()
        {
        }
    }
}
