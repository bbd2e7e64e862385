/*
 * Signal that pairs a recorder with a recorder type controller, both exposed as read-only
 * properties set once by the constructor.
 */
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Recorders;

namespace RENVINIX.Atlas.Api.Signals
{
    public class RecorderAdded : SignalBase
    {
        /// <summary>
        /// Neither argument is checked, so either property may be null.
        /// </summary>
        public RecorderAdded(IRecorderTypeController recorderTypeController, IRecorder recorder)
        {
            RecorderTypeController = recorderTypeController;
            Recorder = recorder;
        }

        public IRecorderTypeController RecorderTypeController { get; }
        public IRecorder Recorder { get; }
    }
}
