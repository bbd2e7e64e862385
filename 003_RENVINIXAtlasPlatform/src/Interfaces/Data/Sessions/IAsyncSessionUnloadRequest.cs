/*
 * Unload counterpart of the async load request: the public unload request plus a container task
 * identifier, completed through IAsyncRequest.
 */
using RENVINIX.Atlas.Api.Data.Workflows;
using RENVINIX.Atlas.Platform.Data.Workflows;
using RENVINIX.Atlas.Platform.Interfaces.Data.Request;

namespace RENVINIX.Atlas.Platform.Interfaces.Data.Sessions
{
    internal interface IAsyncSessionUnloadRequest : IAsyncRequest
    {
        ISessionUnloadRequest Request { get; }
        CompositeSessionContainerTaskIdentifier ContainerTaskIdentifier { get; }
    }
}
