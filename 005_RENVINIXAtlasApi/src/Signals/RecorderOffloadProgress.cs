/*
 * Signal reporting a recorder's offload progress as an integer percentage and a message, all
 * read-only after the constructor sets them.
 */
using RENVINIX.Atlas.Api.Recorders;

namespace RENVINIX.Atlas.Api.Signals
{
    /// <summary>
    /// Sends the percentage of a Recorders offload.
    /// </summary>
    public sealed class RecorderOffloadProgress : Core.Signals.SignalBase
    {
        public RecorderOffloadProgress(IRecorder recorder,  int percentage, string message)
        {
            Recorder = recorder;
            Percentage = percentage;
            Message = message;
        }

        /// <summary>
        /// Percentage is stored as given; nothing here keeps it within 0 to 100.
        /// </summary>
        public int Percentage { get; }
        public string Message { get; }
        public IRecorder Recorder { get; }
    }
}
