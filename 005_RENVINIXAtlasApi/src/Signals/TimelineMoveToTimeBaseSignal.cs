/*
 * Signal whose payload is a TimeBaseMessage, passed straight to SignalBase by the constructor.
 */
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Signals.Messages;

namespace RENVINIX.Atlas.Api.Signals
{
    public sealed class TimelineMoveToTimeBaseSignal : SignalBase<TimeBaseMessage>
    {
        public TimelineMoveToTimeBaseSignal(TimeBaseMessage data) : base(data)
        {
        }
    }
}
