/*
 * Signal whose payload is only a composite session container identifier; the matching start signal
 * carries a controller instead.
 */
using RENVINIX.Atlas.Api.Core.Sessions;
using RENVINIX.Atlas.Api.Core.Signals;

namespace RENVINIX.Atlas.Api.Signals
{
    public sealed class DragSessionOffsetEnd : SignalBase<CompositeSessionContainerIdentifier>
    {
        public DragSessionOffsetEnd(CompositeSessionContainerIdentifier compositeSessionContainerId) : base(compositeSessionContainerId)
        {

        }
    }
}
