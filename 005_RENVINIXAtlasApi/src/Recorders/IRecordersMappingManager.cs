/*
 * Keeps recorder mappings, added under a composite session container and read back as items for
 * one recorder or for all. Deletion can target one model, every mapping of a recorder Guid, every
 * mapping of a container, or everything. The Update methods change one field of a mapping model,
 * namely its composite session, mode, promotion flag or color, while ReplaceMapping swaps an old
 * model for a new one.
 */
using System;
using System.Collections.Generic;
using RENVINIX.Atlas.Api.Core;
using RENVINIX.Atlas.Api.Core.Sessions;
using RENVINIX.Atlas.Api.Model;

namespace RENVINIX.Atlas.Api.Recorders
{
    public interface IRecordersMappingManager
    {
        void AddMapping(CompositeSessionContainerIdentifier compositeSessionContainerIdentifier, RecorderMappingModel recorderMappingModel);

        void DeleteMapping(RecorderMappingModel recorderMappingModel);

        /// <summary>
        /// These overloads differ only by argument type, so passing a Guid or a container
        /// identifier picks the scope.
        /// </summary>
        void DeleteMappings(Guid recorderGuid);

        void DeleteMappings(CompositeSessionContainerIdentifier compositeSessionContainerIdentifier);

        void DeleteMappings();

        IEnumerable<IRecorderMappingItem> GetMappings(Guid recorderId);

        IEnumerable<IRecorderMappingItem> GetMappings();

        void ReplaceMapping(RecorderMappingModel oldModel, RecorderMappingModel newModel);

        void UpdateCompositeSession(RecorderMappingModel recorderMappingModel,
                                    CompositeSessionIdentifier instanceIdentifier);

        void UpdateMode(RecorderMappingModel recorderMappingModel, RecorderMode recorderMode);

        void UpdatePromoteToPrimary(RecorderMappingModel recorderMappingModel, bool promoteToPrimary);

        void UpdateRecorderColor(RecorderMappingModel recorderMappingModel, AtlasColor recorderColor);
    }
}
