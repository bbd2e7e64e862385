using System;
using RENVINIX.Atlas.Api.Core.Sessions;

namespace RENVINIX.Atlas.Api.Data.Sessions
{
    /// <summary>
    /// Provides information about a <see cref="ContainerCompositeSessionCollectionChangedEvent" />.
    /// </summary>
    public sealed class ContainerCompositeSessionCollectionChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes the event args.
        /// </summary>
        /// <param name="compositeSessionContainerInstanceIdentifier">The identifier for the the composite session container that the composite session that changed its session collection.  Do not confuse this with the container ID, which can be used to load a second copy of the same data set.</param>
        /// <param name="compositeSessionInstanceIdentifier">The composite session controller that changed its session collection.</param>
        /// <param name="sessionCollectionChangedState">The new session collection state.</param>
        public ContainerCompositeSessionCollectionChangedEventArgs(CompositeSessionContainerIdentifier compositeSessionContainerInstanceIdentifier, CompositeSessionIdentifier compositeSessionInstanceIdentifier, SessionCollectionChangedState sessionCollectionChangedState)
        {
            // Identifiers are carried rather than controllers. The container instance identifier
            // and the session instance identifier together locate the composite session whose
            // collection changed.
            CompositeSessionContainerInstanceIdentifier = compositeSessionContainerInstanceIdentifier;
            CompositeSessionInstanceIdentifier = compositeSessionInstanceIdentifier;
            // The state describes the change to the session collection. It is stored as given and
            // fixed by the private setter, so every handler sees the same value.
            SessionCollectionChangedState = sessionCollectionChangedState;
        }

        /// <summary>
        /// The identifier for the the composite session container that the composite session that changed its session collection.  Do not confuse this with the container ID, which can be used to load a second copy of the same data set.
        /// </summary>
        public CompositeSessionContainerIdentifier CompositeSessionContainerInstanceIdentifier { get; private set; }

        /// <summary>
        /// The composite session controller that changed its session collection.
        /// </summary>
        public CompositeSessionIdentifier CompositeSessionInstanceIdentifier { get; private set; }

        /// <summary>
        /// The new session collection state.
        /// </summary>
        public SessionCollectionChangedState SessionCollectionChangedState { get; private set; }
    }
}
