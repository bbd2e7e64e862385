/*
 * Signal carrying a recorder with its previous and current state, so receivers can react to the
 * exact transition between them.
 */
using RENVINIX.Atlas.Api.Recorders;

namespace RENVINIX.Atlas.Api.Signals
{
    /// <summary>
    /// Is sent by recorders when their state has changed.
    /// </summary>
    public sealed class RecorderStateChanged : Core.Signals.SignalBase
    {
        /// <summary>
        /// The previous state comes before the new state; both share one type, so swapping them
        /// compiles yet reverses the reported transition.
        /// </summary>
        public RecorderStateChanged(IRecorder recorder,
            RecorderState previousRecorderState, RecorderState recorderState)
        {
            RecorderState = recorderState;
            PreviousRecorderState = previousRecorderState;
            Recorder = recorder;
        }

        public RecorderState RecorderState { get; }
        public RecorderState PreviousRecorderState { get; }
        public IRecorder Recorder { get; }
    }
}
