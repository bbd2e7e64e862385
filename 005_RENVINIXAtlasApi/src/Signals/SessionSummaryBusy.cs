/*
 * Signal reusing BusyMessageDetails as payload, so it carries a busy flag and optional message.
 */
using RENVINIX.Atlas.Api.Core.Signals;

namespace RENVINIX.Atlas.Api.Signals
{
    public sealed class SessionSummaryBusy : SignalBase<BusyMessageDetails>
    {
        public SessionSummaryBusy(BusyMessageDetails data) : base(data)
        {            
        }
    }
}
