/*
 * Carries a session load request together with its completion callback and container task
 * identifier; the identifier goes to the AsyncRequest base and is also kept as
 * ContainerTaskIdentifier with its specific type.
 */
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Data.Workflows;
using RENVINIX.Atlas.Platform.Data.Request;
using RENVINIX.Atlas.Platform.Interfaces.Data.Sessions;
using System;

namespace RENVINIX.Atlas.Platform.Data.Workflows
{
    internal sealed class AsyncSessionLoadRequest : AsyncRequest, IAsyncSessionLoadRequest
    {
        public AsyncSessionLoadRequest(ISessionLoadRequest sessionLoadRequest, Action<Exception, object> onCompleted,
            CompositeSessionContainerTaskIdentifier taskIdentifier) : base(onCompleted, taskIdentifier)
        {
            Request = sessionLoadRequest;
            // The same object is stored here and in the base, so both views always refer to one
            // task.
            ContainerTaskIdentifier = taskIdentifier;
        }

        public ISessionLoadRequest Request { get; }

        public CompositeSessionContainerTaskIdentifier ContainerTaskIdentifier { get; }
    }
}
