using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Signals.Messages;

namespace RENVINIX.Atlas.Api.Signals
{
    /// <summary>
    /// Signal to move the back and forward cursors of the timeline to the start of the specified lap and the end of the specified lap respectively.
    /// </summary>
    public sealed class TimelineMoveToLapsSignal : SignalBase<LapsMessage>
    {
        /// <summary>
        /// The back cursor moves to the lap start and the forward cursor to the lap end.
        /// </summary>
        public TimelineMoveToLapsSignal(LapsMessage data) : base(data)
        {
        }
    }
}
