/*
 * Carries a session unload request with its completion callback and container task identifier; the
 * identifier is given to the AsyncRequest base and kept again as ContainerTaskIdentifier, typed
 * for container tasks.
 */
using RENVINIX.Atlas.Api.Data.Workflows;
using RENVINIX.Atlas.Platform.Data.Request;
using RENVINIX.Atlas.Platform.Interfaces.Data.Sessions;
using System;

namespace RENVINIX.Atlas.Platform.Data.Workflows
{
    internal sealed class AsyncSessionUnloadRequest : AsyncRequest, IAsyncSessionUnloadRequest
    {
        public AsyncSessionUnloadRequest(ISessionUnloadRequest sessionUnloadRequest, Action<Exception, object> onCompleted,
            CompositeSessionContainerTaskIdentifier sessionUnloadRequestIdentifier) : base(onCompleted, sessionUnloadRequestIdentifier)
        {
            Request = sessionUnloadRequest;
            // This is the same instance the base received, so both refer to one task.
            ContainerTaskIdentifier = sessionUnloadRequestIdentifier;
        }

        public ISessionUnloadRequest Request { get; }

        public CompositeSessionContainerTaskIdentifier ContainerTaskIdentifier { get; }
    }
}
