using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Signals.Messages;

namespace RENVINIX.Atlas.Api.Signals
{
    /// <summary>
    /// Signal to offsets the timeline's secondary session container offset state.
    /// </summary>
    public sealed class TimelineSessionOffsetSignal : SignalBase<SessionOffsetMessage>
    {
        /// <summary>
        /// The offset for the secondary session container is carried in SessionOffsetMessage.
        /// </summary>
        public TimelineSessionOffsetSignal(SessionOffsetMessage data) : base(data)
        {
        }
    }
}
