/*
 * Builds unload requests at three scopes: a whole composite-session container, a composite session
 * named by both instance identifiers and keys, or one session inside a composite session.
 */
using RENVINIX.Atlas.Api.Core.Sessions;
using RENVINIX.Atlas.Api.Data.Workflows;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Api.Data.Sessions
{
    public interface ISessionUnloadRequestFactory
    {
        ISessionUnloadRequest Create(CompositeSessionContainerIdentifier compositeSessionContainerInstanceIdentifier);

        /// <summary>
        /// Pairs each instance identifier with its key, so the container and the composite session
        /// are each named twice.
        /// </summary>
        ISessionUnloadRequest Create(CompositeSessionContainerIdentifier compositeSessionContainerInstanceIdentifier,
                                     CompositeSessionContainerKey compositeSessionContainerKey,
                                     CompositeSessionIdentifier compositeSessionInstanceIdentifier,
                                     CompositeSessionKey compositeSessionKey);

        /// <summary>
        /// Names the single session by instance identifiers only; no keys are passed.
        /// </summary>
        ISessionUnloadRequest Create(CompositeSessionContainerIdentifier compositeSessionContainerInstanceIdentifier,
                                     CompositeSessionIdentifier compositeSessionInstanceIdentifier,
                                     SessionIdentifier sessionInstanceIdentifier);
    }
}
