using System;
using RENVINIX.Atlas.Api.Core.Sessions;

namespace RENVINIX.Atlas.Api.Data.Sessions
{
    /// <summary>
    /// Provides and event triggered by the change of the <see cref="ICompositeSessionController.IsReferenceCursorEnabled" />.
    /// </summary>
    public  sealed class IsReferenceCursorEnabledChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes the event args.
        /// </summary>
        /// <param name="compositeSessionController">The composite session controller whose <see cref="ICompositeSessionController.IsReferenceCursorEnabled" /> changed.</param>
        public IsReferenceCursorEnabledChangedEventArgs(ICompositeSessionController compositeSessionController)
        {
            // Only the controller is carried, not the new flag value; handlers read
            // IsReferenceCursorEnabled on the controller to get the current state.
            CompositeSessionController = compositeSessionController;
        }

        /// <summary>
        /// The <see cref="ICompositeSessionController" /> whose <see cref="ICompositeSessionController.IsReferenceCursorEnabled" /> changed.
        /// </summary>
        public ICompositeSessionController CompositeSessionController { get; private set; }
    }
}
