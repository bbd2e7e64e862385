/*
 * Signal whose payload is a CursorMode value, passed straight to SignalBase by the constructor.
 */
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Cursors;

namespace RENVINIX.Atlas.Api.Signals
{
    public sealed class WaveformCursorModeChanged : SignalBase<CursorMode>
    {
        public WaveformCursorModeChanged(CursorMode data) : base(data)
        {
        }
    }
}
