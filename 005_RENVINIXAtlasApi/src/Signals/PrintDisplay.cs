/*
 * Signal whose payload is a single Display, passed straight to SignalBase.
 */
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Model;

namespace RENVINIX.Atlas.Api.Signals
{
    public sealed class PrintDisplay : SignalBase<Display>
    {
        public PrintDisplay(Display data) : base(data)
        {

        }
    }
}
