/*
 * Signal that carries a ZoomBoxState unchanged to the base SignalBase constructor and adds no
 * members.
 */
using RENVINIX.Atlas.Api.Core.Signals;

namespace RENVINIX.Atlas.Api.Presentation.Signals
{
    public sealed class ZoomBoxModeActiveStatusChanged : SignalBase<ZoomBoxState>
    {
        public ZoomBoxModeActiveStatusChanged(ZoomBoxState state)
            : base(state)
        {
        }
    }
}
