using RENVINIX.Atlas.Api.Core.Signals;

namespace RENVINIX.Atlas.Api.Presentation.Signals
{
    /// <summary>
    /// Indicates that the main window should now show the error filter window
    /// </summary>
    public sealed class ShowErrorFilter : SignalBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ShowErrorFilter"/> class.
        /// </summary>
        public ShowErrorFilter() { }
    }
}
