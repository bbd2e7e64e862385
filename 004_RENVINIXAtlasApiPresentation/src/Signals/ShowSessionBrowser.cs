using RENVINIX.Atlas.Api.Core.Signals;

namespace RENVINIX.Atlas.Api.Presentation.Signals
{
    /// <summary>
    /// Indicates that the main window should now show the session browser
    /// </summary>
    public sealed class ShowSessionBrowser : SignalBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ShowSessionBrowser"/> class.
        /// </summary>
        public ShowSessionBrowser() { }
    }
}
