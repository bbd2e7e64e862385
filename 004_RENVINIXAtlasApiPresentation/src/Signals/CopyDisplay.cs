using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Model;

namespace RENVINIX.Atlas.Api.Presentation.Signals
{
    /// <summary>
    /// Represents a Signal for the copy display command
    /// </summary>
    public sealed class CopyDisplay : SignalBase<Display>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CopyDisplay"/> class.
        /// </summary>
        /// <param name="data">The data.</param>
        public CopyDisplay(Display data)
            : base(data)
        { }
    }
}
