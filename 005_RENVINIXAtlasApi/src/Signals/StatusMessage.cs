using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Status;

namespace RENVINIX.Atlas.Api.Signals
{
    /// <summary>
    /// Used to send a notification messages to the Status pane.
    /// </summary>
    public sealed class StatusMessage : SignalBase<IStatusMessageDetails>
    {
        /// <summary>
        /// The details go to the Status pane.
        /// </summary>
        public StatusMessage(IStatusMessageDetails data) : base(data)
        {
        }
    }
}
