using RENVINIX.Atlas.Api.Core.Signals;

namespace RENVINIX.Atlas.Api.Presentation.Signals
{
    /// <summary>
    /// indicates that all the calculated parameters on a specific display need to be refreshed
    /// </summary>
    public sealed class RefreshCalculatedParametersOnDisplay : SignalBase<RefreshCalculatedParametersMode>
    {
        /// <summary>
        /// Carries only the mode; the display it applies to is not part of the signal.
        /// </summary>
        public RefreshCalculatedParametersOnDisplay(RefreshCalculatedParametersMode mode) : base(mode)
        {
        }
    }
}
