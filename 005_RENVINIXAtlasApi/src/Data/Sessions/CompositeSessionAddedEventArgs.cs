using System;
using RENVINIX.Atlas.Api.Core.Sessions;

namespace RENVINIX.Atlas.Api.Data.Sessions
{
    /// <summary>
    /// Provides information about a <see cref="CompositeSessionAddedEvent" />.
    /// </summary>
    public sealed class CompositeSessionAddedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes the event args.
        /// </summary>
        /// <param name="compositeSessionContainerInstanceIdentifier">The identifier for the the composite session container that the composite session was added to.  Do not confuse this with the container ID, which can be used to load a second copy of the same data set.</param>
        /// <param name="compositeSessionController">The composite session controller that was added.</param>
        public CompositeSessionAddedEventArgs(CompositeSessionContainerIdentifier compositeSessionContainerInstanceIdentifier, ICompositeSessionController compositeSessionController)
        {
            // Both values are stored as given, with no null check, and the private setters keep
            // them fixed once constructed.
            CompositeSessionContainerInstanceIdentifier = compositeSessionContainerInstanceIdentifier;
            // This is the controller of the composite session that was added, not of its
            // container; the container is named only by the instance identifier.
            CompositeSessionController = compositeSessionController;
        }

        /// <summary>
        /// The identifier for the the composite session container that the composite session was added to.  Do not confuse this with the container ID, which can be used to load a second copy of the same data set.
        /// </summary>
        public CompositeSessionContainerIdentifier CompositeSessionContainerInstanceIdentifier { get; private set; }

        /// <summary>
        /// The composite session controller that was added.
        /// </summary>
        public ICompositeSessionController CompositeSessionController { get; private set; }
    }
}
