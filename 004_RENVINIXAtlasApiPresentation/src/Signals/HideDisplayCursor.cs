using RENVINIX.Atlas.Api.Core.Signals;

namespace RENVINIX.Atlas.Api.Presentation.Signals
{
    /// <summary>
    /// Indicates that the displays should hide the display cursor
    /// </summary>
    public sealed class HideDisplayCursor : SignalBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HideDisplayCursor"/> class.
        /// </summary>
        public HideDisplayCursor() { }
    }
}
