using RENVINIX.Atlas.Api.Core.Signals;

namespace RENVINIX.Atlas.Api.Presentation.Signals
{
    /// <summary>
    /// Indicates that the main window is now visible
    /// </summary>
    public sealed class MainWindowVisible : SignalBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MainWindowVisible"/> class.
        /// </summary>
        public MainWindowVisible() { }
    }
}
