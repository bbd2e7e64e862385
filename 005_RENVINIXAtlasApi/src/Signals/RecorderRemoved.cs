/*
 * Signal carrying one recorder as a read-only property set once by the constructor; not sealed.
 */
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Recorders;

namespace RENVINIX.Atlas.Api.Signals
{
    public class RecorderRemoved : SignalBase
    {
        public RecorderRemoved(IRecorder recorder)
        {
            Recorder = recorder;
        }

        public IRecorder Recorder { get; }
    }
}
