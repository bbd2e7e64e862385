/*
 * Describes one unload request, aimed at a composite session container, a composite session or a
 * single session. The public constructors chain down to the private one, so every request gets its
 * own fresh InstanceIdentifier. The most specific constructor fills both keys with their Empty
 * values. Properties that the chosen constructor does not set keep their defaults.
 */
using RENVINIX.Atlas.Api.Core.Sessions;
using RENVINIX.Atlas.Api.Data.Workflows;
using SELNEVO.Core;
using System;

namespace RENVINIX.Atlas.Platform.Data.Workflows

{
    internal sealed class SessionUnloadRequest : ISessionUnloadRequest
    {
        #region ISessionUnloadRequest Members

        public CompositeSessionContainerIdentifier CompositeSessionContainerInstanceIdentifier { get; private set; }

        public CompositeSessionContainerKey CompositeSessionContainerKey { get; private set; }
        public CompositeSessionIdentifier CompositeSessionInstanceIdentifier { get; private set; }

        public CompositeSessionKey CompositeSessionKey { get; private set; }

        public Guid InstanceIdentifier { get; private set; }

        public SessionIdentifier SessionInstanceIdentifier { get; private set; }

        public bool UnloadEmptyCompositeSessionContainer { get; private set; }

        #endregion ISessionUnloadRequest Members

        /// <summary>
        /// Constructor
        /// </summary>
        private SessionUnloadRequest()
        {
            // SessionUnloadWorkflow keys its unload timer on this value, so the StartMetric and
            // StopMetric calls match for the same request.
            InstanceIdentifier = Guid.NewGuid();
        }

        /// <summary>
        /// Only this constructor leaves UnloadEmptyCompositeSessionContainer true. The chained
        /// constructors overwrite it with their own argument, which defaults to false.
        /// </summary>
        public SessionUnloadRequest(CompositeSessionContainerIdentifier compositeSessionContainerInstanceIdentifier)
            : this()
        {
            //This should only be for the case where we are removing an empty composite session container.
            //This request will be used to actually remove the composite session container.
            UnloadEmptyCompositeSessionContainer = true;

            CompositeSessionContainerInstanceIdentifier = compositeSessionContainerInstanceIdentifier;
        }

        public SessionUnloadRequest(CompositeSessionContainerIdentifier compositeSessionContainerInstanceIdentifier, CompositeSessionContainerKey compositeSessionContainerKey, CompositeSessionIdentifier compositeSessionInstanceIdentifier, CompositeSessionKey compositeSessionKey, bool unloadEmptyCompositeSessionContainer = false)
            : this(compositeSessionContainerInstanceIdentifier)
        {
            // Replaces the true set by the chained constructor. Without this line, every request
            // would ask to remove the container.
            UnloadEmptyCompositeSessionContainer = unloadEmptyCompositeSessionContainer;
            CompositeSessionInstanceIdentifier = compositeSessionInstanceIdentifier;
            CompositeSessionKey = compositeSessionKey;
            CompositeSessionContainerKey = compositeSessionContainerKey;
        }

        /// <summary>
        /// Passes Empty for both keys, so a session-level request carries identifiers only.
        /// </summary>
        public SessionUnloadRequest(CompositeSessionContainerIdentifier compositeSessionContainerInstanceIdentifier, CompositeSessionIdentifier compositeSessionInstanceIdentifier, SessionIdentifier sessionInstanceIdentifier, bool unloadEmptyCompositeSessionContainer = false)
            : this(compositeSessionContainerInstanceIdentifier, CompositeSessionContainerKey.Empty, compositeSessionInstanceIdentifier, CompositeSessionKey.Empty, unloadEmptyCompositeSessionContainer)
        {
            // Set after the chain has run, since no other constructor accepts a session
            // identifier.
            SessionInstanceIdentifier = sessionInstanceIdentifier;
        }
    }
}
