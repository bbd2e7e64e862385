/*
 * Recorder mapping details: an instance identifier, the recorder mode and color, and a settable
 * load source.
 */
using System;
using RENVINIX.Atlas.Api.Core;

namespace RENVINIX.Atlas.Api.Model
{
    public interface IRecorderMappingInfo
    {
        Guid InstanceIdentifier { get; }
        SessionLoadSource LoadedFrom { get; set; }
        RecorderMode Mode { get; }

        AtlasColor RecorderColor { get; }
    }
}
