/*
 * Signal whose only payload is a boolean, passed straight to SignalBase by the constructor.
 */
using RENVINIX.Atlas.Api.Core.Signals;

namespace RENVINIX.Atlas.Api.Signals
{
    /// <summary>
    /// Signal
    /// </summary>
    public sealed class DistributeChanged : SignalBase<bool>
    {
        public DistributeChanged(bool data) : base(data)
        {
        }
    }
}
