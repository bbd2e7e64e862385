/*
 * Signal carrying one recorder as a read-only property set once by the constructor.
 */
using RENVINIX.Atlas.Api.Recorders;

namespace RENVINIX.Atlas.Api.Signals
{
    public class RecorderUpdated : Core.Signals.SignalBase
    {
        public RecorderUpdated(IRecorder recorder)
        {
            Recorder = recorder;
        }

        public IRecorder Recorder { get; }
    }
}
