using RENVINIX.Atlas.Api.Core.Signals;

namespace RENVINIX.Atlas.Api.Presentation.Signals
{
    /// <summary>
    /// Indicates that the main window should now show the event filter window
    /// </summary>
    public sealed class ShowEventFilter : SignalBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ShowEventFilter"/> class.
        /// </summary>
        public ShowEventFilter() { }
    }
}
