/*
 * Read-only mapping from a recorder, by RecorderId, to a composite session container and composite
 * session, with its own instance identifier, index, mode, promotion flag and color.
 */
using System;
using RENVINIX.Atlas.Api.Core;
using RENVINIX.Atlas.Api.Core.Sessions;
using RENVINIX.Atlas.Api.Model;

namespace RENVINIX.Atlas.Api.Recorders
{
    public interface IRecorderMappingItem
    {
        CompositeSessionContainerIdentifier CompositeSessionContainerId { get; }
        CompositeSessionIdentifier CompositeSessionId { get; }
        int Index { get; }
        Guid InstanceIdentifier { get; }
        RecorderMode Mode { get; }
        bool PromoteToPrimary { get; }

        Guid RecorderId { get; }

        AtlasColor RecorderColor { get; }
    }
}
