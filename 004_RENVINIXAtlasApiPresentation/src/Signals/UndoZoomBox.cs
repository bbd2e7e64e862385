using RENVINIX.Atlas.Api.Core.Signals;

namespace RENVINIX.Atlas.Api.Presentation.Signals
{
    /// <summary>
    /// Indicates that the undo zoom action has been requested
    /// </summary>
    public sealed class UndoZoomBox : SignalBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UndoZoomBox"/> class.
        /// </summary>
        public UndoZoomBox() { }
    }
}
