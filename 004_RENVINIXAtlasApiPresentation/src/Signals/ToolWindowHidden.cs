using RENVINIX.Atlas.Api.Core.Signals;

namespace RENVINIX.Atlas.Api.Presentation.Signals
{
    /// <summary>
    /// Indicates that the tool window has been hidden
    /// </summary>
    public sealed class ToolWindowHidden : SignalBase<string>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ToolWindowHidden"/> class.
        /// </summary>
        /// <param name="data"></param>
        public ToolWindowHidden(string data) : base(data)
        {
        }
    }
}
