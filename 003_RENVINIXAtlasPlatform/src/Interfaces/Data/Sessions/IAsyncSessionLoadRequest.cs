/*
 * Wraps a public session load request as an asynchronously completed request, tagged with the
 * container task identifier it belongs to.
 */
using RENVINIX.Atlas.Api.Data.Workflows;
using RENVINIX.Atlas.Platform.Data.Workflows;
using RENVINIX.Atlas.Platform.Interfaces.Data.Request;

namespace RENVINIX.Atlas.Platform.Interfaces.Data.Sessions
{
    internal interface IAsyncSessionLoadRequest : IAsyncRequest
    {
        ISessionLoadRequest Request { get; }
        CompositeSessionContainerTaskIdentifier ContainerTaskIdentifier { get; }
    }
}
