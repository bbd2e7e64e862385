using System;
using RENVINIX.Atlas.Api.Core.Sessions;

namespace RENVINIX.Atlas.Api.Data.Sessions
{
    /// <summary>
    /// Provides information about a <see cref="PrimaryCompositeSessionChanged" /> event.
    /// </summary>
    public class PrimaryCompositeSessionChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes the event args.
        /// </summary>
        /// <param name="oldCompositeSessionController">The composite session controller that is no longer the primary composite session controller.</param>
        /// <param name="newCompositeSessionController">The composite session controller that is now the primary composite session controller.</param>
        public PrimaryCompositeSessionChangedEventArgs(ICompositeSessionController oldCompositeSessionController, ICompositeSessionController newCompositeSessionController)
        {
            // Both controllers are stored as given, with no null check. This class is not sealed,
            // but the private setters still keep both values fixed.
            OldPrimaryCompositeSessionController = oldCompositeSessionController;
            NewPrimaryCompositeSessionController = newCompositeSessionController;
        }

        /// <summary>
        /// The composite session controller that is now the primary composite session controller.
        /// </summary>
        public ICompositeSessionController NewPrimaryCompositeSessionController { get; private set; }

        /// <summary>
        /// The composite session controller that is no longer the primary composite session controller.
        /// </summary>
        public ICompositeSessionController OldPrimaryCompositeSessionController { get; private set; }
    }
}
