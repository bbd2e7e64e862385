/*
 * Signal whose payload is a composite session controller; the matching end signal carries only a
 * container identifier instead.
 */
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Data.Sessions;

namespace RENVINIX.Atlas.Api.Signals
{
    public sealed class DragSessionOffsetStart : SignalBase<ICompositeSessionController>
    {
        public DragSessionOffsetStart(ICompositeSessionController compositeSessionController) : base(compositeSessionController)
        {

        }
    }
}
