using RENVINIX.Atlas.Api.Core.Signals;

namespace RENVINIX.Atlas.Api.Presentation.Signals
{
    /// <summary>
    /// Signals when a Tool window is opened
    /// </summary>
    public sealed class ToolWindowOpened : SignalBase<string>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ToolWindowOpened"/> class.
        /// </summary>
        /// <param name="data"></param>
        public ToolWindowOpened(string data) : base(data)
        {
            // no-op
        }
    }
}
