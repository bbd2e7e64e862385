/*
 * Signal whose only payload is a string, given to SignalBase.
 */
using RENVINIX.Atlas.Api.Core.Signals;

namespace RENVINIX.Atlas.Api.Signals
{
    public sealed class DisplayRemoved : SignalBase<string>
    {
        public DisplayRemoved(string data) : base(data)
        {
        }
    }
}
