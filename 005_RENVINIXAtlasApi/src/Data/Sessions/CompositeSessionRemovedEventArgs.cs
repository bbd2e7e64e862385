using System;
using RENVINIX.Atlas.Api.Core.Sessions;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Api.Data.Sessions
{
    /// <summary>
    /// Provides information about a <see cref="CompositeSessionRemovedEvent" />.
    /// </summary>
    public sealed class CompositeSessionRemovedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes the event args.
        /// </summary>
        /// <param name="compositeSessionContainerInstanceIdentifier">The instance identifier for the composite session container that the composite session was removed from.  Do not confuse this with the container ID, which can be used to load a second copy of the same data set.</param>
        /// <param name="compositeSessionInstanceIdentifier">The composite session controller that was removed.</param>
        /// <param name="compositeSessionKey">The composite session key of the composite session controller that was removed.</param>
        public CompositeSessionRemovedEventArgs(
            CompositeSessionContainerIdentifier compositeSessionContainerInstanceIdentifier,
            CompositeSessionIdentifier compositeSessionInstanceIdentifier,
            CompositeSessionKey compositeSessionKey)
        {
            // The removed session is described only by identifiers and its key; no controller
            // reference is kept.
            CompositeSessionContainerInstanceIdentifier = compositeSessionContainerInstanceIdentifier;
            CompositeSessionInstanceIdentifier = compositeSessionInstanceIdentifier;
            CompositeSessionKey = compositeSessionKey;
        }

        /// <summary>
        /// These three get-only properties are set once in the constructor and never change
        /// afterwards.
        /// </summary>
        public CompositeSessionContainerIdentifier CompositeSessionContainerInstanceIdentifier { get; }

        public CompositeSessionIdentifier CompositeSessionInstanceIdentifier { get; }

        public CompositeSessionKey CompositeSessionKey { get; }
    }
}
