using RENVINIX.Atlas.Api.Core.Signals;

namespace RENVINIX.Atlas.Api.Presentation.Signals
{
    /// <summary>
    /// Indicates that the redo zoom action has been requested
    /// </summary>
    public sealed class RedoZoomBox : SignalBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RedoZoomBox"/> class.
        /// </summary>
        public RedoZoomBox() { }
    }
}
