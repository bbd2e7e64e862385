/*
 * Read-only description of what to unload: the container, composite session and session by
 * instance identifier, the container and composite session also by key, plus a flag about
 * unloading an empty container.
 */
using System;
using RENVINIX.Atlas.Api.Core.Sessions;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Api.Data.Workflows
{
    public interface ISessionUnloadRequest
    {
        CompositeSessionContainerIdentifier CompositeSessionContainerInstanceIdentifier { get; }

        CompositeSessionContainerKey CompositeSessionContainerKey { get; }

        CompositeSessionIdentifier CompositeSessionInstanceIdentifier { get; }

        CompositeSessionKey CompositeSessionKey { get; }

        Guid InstanceIdentifier { get; }

        SessionIdentifier SessionInstanceIdentifier { get; }

        bool UnloadEmptyCompositeSessionContainer { get; }
    }
}
