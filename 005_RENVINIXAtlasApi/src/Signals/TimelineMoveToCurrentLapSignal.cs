using RENVINIX.Atlas.Api.Core.Signals;

namespace RENVINIX.Atlas.Api.Signals
{
    /// <summary>
    /// Signal to set the timeline cursor to the current lap.
    /// </summary>
    public sealed class TimelineMoveToCurrentLapSignal : SignalBase
    {
        /// <summary>
        /// Carries no payload; the current lap is worked out by the receiver.
        /// </summary>
        public TimelineMoveToCurrentLapSignal()
        {
        }
    }
}
