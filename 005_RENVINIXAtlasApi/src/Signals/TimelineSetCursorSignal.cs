/*
 * Signal whose payload is a CursorMessage, passed straight to SignalBase by the constructor.
 */
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Signals.Messages;

namespace RENVINIX.Atlas.Api.Signals
{
    public sealed class TimelineSetCursorSignal : SignalBase<CursorMessage>
    {
        public TimelineSetCursorSignal(CursorMessage data) : base(data)
        {
        }
    }
}
