namespace RENVINIX.Atlas.Api.Signals
{
    /// <summary>
    /// The details of the current busy state.
    /// </summary>
    public sealed class BusyMessageDetails
    {
        /// <param name="isBusy"><see langword="true"/> if the system is busy, <see langword="false"/> otherwise.</param>
        /// <param name="message">The busy message to show.</param>
        public BusyMessageDetails(bool isBusy, string message)
        {
            // Use this overload when the busy state should show a message.
            IsBusy = isBusy;
            Message = message;
        }

        /// <param name="isBusy"><see langword="true"/> if the system is busy, <see langword="false"/> otherwise.</param>
        public BusyMessageDetails(bool isBusy)
        {
            // Message is left null here, meaning no message is shown or it does not matter.
            IsBusy = isBusy;
        }

        /// <summary>
        /// Gets if the system is busy.
        /// </summary>
        public bool IsBusy { get; set; }

        /// <summary>
        /// Gets the busy message, or <see langword="null"/> if none shall be shown or the message is irrelevant.
        /// </summary>
        public string Message { get; set; }
    }
}
