using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Recorders;

namespace RENVINIX.Atlas.Api.Signals
{
    /// <summary>
    /// Notifies the system that a recorder has been initialised.
    /// </summary>
    public sealed class RecorderInitialised : SignalBase
    {
        /// <summary>
        /// Carries the recorder that finished initialising.
        /// </summary>
        public RecorderInitialised(IRecorder recorder)
        {
            Recorder = recorder;
        }

        public IRecorder Recorder { get; }
    }
}
