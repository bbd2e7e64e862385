using RENVINIX.Atlas.Api.Core.Signals;

namespace RENVINIX.Atlas.Api.Presentation.Signals
{
    /// <summary>
    /// Signals when a Tool window is closed
    /// </summary>
    public sealed class ToolWindowClosed : SignalBase<string>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ToolWindowClosed"/> class.
        /// </summary>
        /// <param name="data"></param>
        public ToolWindowClosed(string data) : base(data)
        {
            // no-op
        }
    }
}
