using System;

namespace RENVINIX.Atlas.Api.Data.Parameters
{
    /// <summary>
    /// Event args for when a parameter's is available state changes.
    /// </summary>
    public class IsAvailableChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes the event args.
        /// </summary>
        /// <param name="available">The new is available state.</param>
        public IsAvailableChangedEventArgs(bool available)
        {
            // Only the new state is carried, and it is fixed once constructed.
            Available = available;
        }

        /// <summary>
        /// The new is available state.
        /// </summary>
        public bool Available { get; }
    }
}
