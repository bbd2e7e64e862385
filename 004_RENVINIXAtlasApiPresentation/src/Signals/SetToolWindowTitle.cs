using RENVINIX.Atlas.Api.Core.Signals;

namespace RENVINIX.Atlas.Api.Presentation.Signals
{
    /// <summary>
    /// Indicates that the tool window title has changed
    /// </summary>
    public sealed class SetToolWindowTitle : SignalBase<SetToolWindowTitleDetails>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SetToolWindowTitle"/> class.
        /// </summary>
        /// <param name="data"></param>
        public SetToolWindowTitle(SetToolWindowTitleDetails data) : base(data)
        {
        }
    }

    /// <summary>
    /// Represents the details of changing the tool window title
    /// </summary>
    public sealed class SetToolWindowTitleDetails
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SetToolWindowTitleDetails" /> class.
        /// </summary>
        /// <param name="identity">The identity.</param>
        /// <param name="title">The title.</param>
        public SetToolWindowTitleDetails(string identity, string title)
        {
            // Both values are stored unchecked and stay settable after construction, so null or
            // empty values pass through to receivers.
            this.Identity = identity;
            this.Title = title;
        }

        /// <summary>
        /// Gets the identity.
        /// </summary>
        public string Identity { get; set; }

        /// <summary>
        /// Gets the title.
        /// </summary>
        public string Title { get; set; }
    }
}
