/*
 * Immutable pair of a composite session container identifier and a task Guid, both set once in the
 * constructor and only readable afterwards.
 */
using System;
using RENVINIX.Atlas.Api.Core.Sessions;

namespace RENVINIX.Atlas.Platform.Data.Workflows
{
    internal sealed class CompositeSessionContainerTaskIdentifier
    {
        public CompositeSessionContainerTaskIdentifier(CompositeSessionContainerIdentifier identifier, Guid taskId)
        {
            CompositeSessionContainerIdentifier = identifier;
            TaskIdentifier = taskId;
        }

        public CompositeSessionContainerIdentifier CompositeSessionContainerIdentifier { get; }
        public Guid TaskIdentifier { get; }
    }
}
