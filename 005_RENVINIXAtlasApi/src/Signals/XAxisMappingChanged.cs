/*
 * Signal type with no data of its own beyond SignalBase.
 */
using RENVINIX.Atlas.Api.Core.Signals;

namespace RENVINIX.Atlas.Api.Signals
{
    public sealed class XAxisMappingChanged : SignalBase
    {
    }
}
