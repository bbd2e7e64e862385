using RENVINIX.Atlas.Api.Core.Signals;

namespace RENVINIX.Atlas.Api.Signals
{
    /// <summary>
    /// Sets the toggle state of the Allow Historic Replay button in waveforms to true or false.
    /// The only workflow currently is the Preferences being able to turn this off and on. This
    /// requires a data update for the Waveform to affected currently.
    /// </summary>
    public sealed class SetWaveformAllowHistoricReplay : SignalBase<bool>
    {
        /// <summary>
        /// Waveforms need a data update before the new value takes effect.
        /// </summary>
        public SetWaveformAllowHistoricReplay(bool data) : base(data)
        {
        }
    }

}
