using RENVINIX.Atlas.Api.Core.Signals;

namespace RENVINIX.Atlas.Api.Presentation.Signals
{
    /// <summary>
    /// Indicates that the main window should now show the about popup
    /// </summary>
    public sealed class ShowAboutWindow : SignalBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ShowAboutWindow"/> class.
        /// </summary>
        public ShowAboutWindow() { }
    }
}
