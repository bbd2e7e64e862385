using RENVINIX.Atlas.Api.Core.Signals;

namespace RENVINIX.Atlas.Api.Presentation.Signals
{
    /// <summary>
    /// Indicates that the main window should now show the parameter browser
    /// </summary>
    public sealed class ShowParameterBrowser : SignalBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ShowParameterBrowser"/> class.
        /// </summary>
        public ShowParameterBrowser() { }
    }
}
