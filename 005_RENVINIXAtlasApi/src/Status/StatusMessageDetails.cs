using System;
using System.Windows.Input;

namespace RENVINIX.Atlas.Api.Status
{
    /// <summary>
    /// A status message stamped with the time it was made.
    /// </summary>
    public class StatusMessageDetails : IStatusMessageDetails
    {
        public StatusMessageDetails(string text, StatusMessageState state, ICommand command = null)
        {
            this.Text = text;
            this.State = state;
            this.Command = command;
            this.StatusDateTime = DateTime.Now;
        }

        public ICommand Command { get; }

        public DateTime StatusDateTime { get; }

        public StatusMessageState State { get; }

        public string Text { get; }
    }
}
