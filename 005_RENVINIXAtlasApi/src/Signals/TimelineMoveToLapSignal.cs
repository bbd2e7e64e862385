using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Signals.Messages;

namespace RENVINIX.Atlas.Api.Signals
{
    /// <summary>
    /// Signal to set the timeline cursor to the lap specified.
    /// </summary>
    public sealed class TimelineMoveToLapSignal : SignalBase<LapMessage>
    {
        /// <summary>
        /// The target lap is carried in LapMessage.
        /// </summary>
        public TimelineMoveToLapSignal(LapMessage data) : base(data)
        {
        }
    }
}
