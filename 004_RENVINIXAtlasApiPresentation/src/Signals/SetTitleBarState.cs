using RENVINIX.Atlas.Api.Core.Signals;

namespace RENVINIX.Atlas.Api.Presentation.Signals
{
    /// <summary>
    /// Indicates a that a title bar state has changed
    /// </summary>
    public sealed class SetTitleBarState : SignalBase<SetTitleBarStateMode>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SetTitleBarState"/> class.
        /// </summary>
        /// <param name="data">The data.</param>
        public SetTitleBarState(SetTitleBarStateMode data) : base(data)
        { }
    }
}
