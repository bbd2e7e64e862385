using RENVINIX.Atlas.Api.Core;
using RENVINIX.Atlas.Api.Core.Sessions;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Model;
using RENVINIX.Atlas.Api.Recorders;
using RENVINIX.Atlas.Api.Signals;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace RENVINIX.Atlas.Platform.Recorders
{
    /// <summary>
    /// Class RecordersMappingManager.
    /// Implements the <see cref="RENVINIX.Atlas.Api.Recorders.IRecordersMappingManager" />
    /// </summary>
    /// <seealso cref="RENVINIX.Atlas.Api.Recorders.IRecordersMappingManager" />
    internal class RecordersMappingManager : IRecordersMappingManager
    {
        #region Fields
        /// <summary>
        /// Keyed by the mapping model's InstanceIdentifier; concurrent so mappings can change while
        /// the session-loaded signal is being handled.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, RecorderMappingItem> recorderMappingCollection = new ConcurrentDictionary<Guid, RecorderMappingItem>();
        private readonly ISignalBus signalBus;
        #endregion

        public RecordersMappingManager(ISignalBus signalBus)
        {
            this.signalBus = signalBus;
            // Subscribed for the manager's lifetime; no unsubscribe is shown.
            signalBus.Subscribe<SessionLoaded>(this.HandlSessionLoaded);
            signalBus.Subscribe<WorkbookModelProcessing>(this.HandleWorkbookModelProcessing);
        }

        /// <summary>
        /// Links a mapping to the composite session once a load request carrying its mapping info
        /// completes. Requests without mapping info, or whose mapping was already removed, are
        /// ignored.
        /// </summary>
        private void HandlSessionLoaded(SessionLoaded sessionLoaded)
        {
            if (sessionLoaded.Data.Request.RecorderMappingInfo == null)
                return;

            if (this.recorderMappingCollection.TryGetValue(sessionLoaded.Data.Request.RecorderMappingInfo.InstanceIdentifier, out var recorderMappingItem))
            {
                this.UpdateCompositeSession(sessionLoaded.Data.Request.RecorderMappingInfo.InstanceIdentifier, sessionLoaded.Data.CompositeSessionController.InstanceIdentifier);
            }
        }

        #region Public Methods

        /// <summary>
        /// Adds the mapping.
        /// </summary>
        /// <param name="compositeSessionContainerIdentifier">The composite time line identifier.</param>
        /// <param name="recorderMappingModel">The mapping.</param>
        public void AddMapping(CompositeSessionContainerIdentifier compositeSessionContainerIdentifier, RecorderMappingModel recorderMappingModel)
        {
            RecorderMappingItem recorderMappingItem = new RecorderMappingItem(compositeSessionContainerIdentifier, recorderMappingModel);
            // TryAdd keeps an existing entry, so adding a second model with the same
            // InstanceIdentifier is silently dropped.
            recorderMappingCollection.TryAdd(recorderMappingItem.RecorderMapping.InstanceIdentifier, recorderMappingItem);
        }

        /// <summary>
        /// Deletes the mapping.
        /// </summary>
        /// <param name="recorderMappingModel">The mapping.</param>
        public void DeleteMapping(RecorderMappingModel recorderMappingModel)
        {
            this.DeleteMappingItem(recorderMappingModel);
        }

        /// <summary>
        /// Deletes the mappings.
        /// </summary>
        /// <param name="compositeSessionContainerIdentifier">The composite time line identifier.</param>
        public void DeleteMappings(CompositeSessionContainerIdentifier compositeSessionContainerIdentifier)
        {
            // The matches are copied with ToList before deleting so removal does not run while the
            // dictionary is being enumerated.
            foreach (RecorderMappingItem recorderMappingItem in recorderMappingCollection
                .Where(x => x.Value.CompositeSessionContainerId == compositeSessionContainerIdentifier)
                .Select(x => x.Value)
                .ToList())
            {
                this.DeleteMapping(recorderMappingItem.RecorderMapping);
            }
        }

        /// <summary>
        /// Deletes the mappings.
        /// </summary>
        /// <param name="recorderMappingId">The recorder mapping identifier.</param>
        public void DeleteMappings(Guid recorderMappingId)
        {
            // Keys are unique, so at most one mapping is removed here.
            foreach (RecorderMappingItem recorderMappingItem in recorderMappingCollection
                .Where(x => x.Key == recorderMappingId)
                .Select(x => x.Value)
                .ToList())
            {
                this.DeleteMapping(recorderMappingItem.RecorderMapping);
            }
        }

        public void DeleteMappings()
        {
            // Removes every mapping regardless of container.
            this.recorderMappingCollection.Clear();
        }

        /// <summary>
        /// Replaces the mapping.
        /// </summary>
        /// <param name="oldModel">The old mapping model.</param>
        /// <param name="newModel">The new mapping model.</param>
        public void ReplaceMapping(RecorderMappingModel oldModel, RecorderMappingModel newModel)
        {
            // The old item supplies the container for the new mapping; if the old model is not
            // present the returned item is null and the next line throws.
            RecorderMappingItem recorderMappingItem = this.DeleteMappingItem(oldModel);
            this.AddMapping(recorderMappingItem.CompositeSessionContainerId, newModel);
        }

        /// <summary>
        /// Updates the mode of the recorder mapping
        /// </summary>
        /// <param name="recorderMappingModel">The recorder mapping</param>
        /// <param name="recorderMode">The new mode of the recorder</param>
        public void UpdateMode(RecorderMappingModel recorderMappingModel, RecorderMode recorderMode)
        {
            // FirstOrDefault yields a default pair when the key is absent, so Value is null and
            // this throws NullReferenceException. The same applies to the other Update methods
            // below.
            recorderMappingCollection.FirstOrDefault(x => x.Key == recorderMappingModel.InstanceIdentifier).Value.RecorderMapping.Mode = recorderMode;
        }

        /// <summary>
        /// Updates the color of the recorder mapping
        /// </summary>
        /// <param name="recorderMappingModel">The recorder mapping</param>
        /// <param name="recorderColor">The new color of the recorder</param>
        public void UpdateRecorderColor(RecorderMappingModel recorderMappingModel, AtlasColor recorderColor)
        {
            recorderMappingCollection.FirstOrDefault(x => x.Key == recorderMappingModel.InstanceIdentifier).Value.RecorderMapping.RecorderColor = recorderColor;
        }

        /// <summary>
        /// Updates the promote to primary flag for a timeline session
        /// </summary>
        /// <param name="recorderMappingModel">The recorder mapping</param>
        /// <param name="promoteToPrimary">If this timeline should be promoted to the primary.</param>
        public void UpdatePromoteToPrimary(RecorderMappingModel recorderMappingModel, bool promoteToPrimary)
        {
            recorderMappingCollection.FirstOrDefault(x => x.Key == recorderMappingModel.InstanceIdentifier).Value.RecorderMapping.PromoteToPrimary = promoteToPrimary;
        }

        /// <summary>
        /// Updates the composite session id.
        /// </summary>
        /// <param name="recorderMappingModel">The recorder mapping model.</param>
        /// <param name="instanceIdentifier">The instance identifier.</param>
        public void UpdateCompositeSession(RecorderMappingModel recorderMappingModel, CompositeSessionIdentifier instanceIdentifier)
        {
            this.UpdateCompositeSession(recorderMappingModel.InstanceIdentifier, instanceIdentifier);
        }

        private void UpdateCompositeSession(Guid recorderMappingInstanceIdentifier, CompositeSessionIdentifier instanceIdentifier)
        {
            // Stores the identifier as its Guid form; CompositeSessionId converts it back when
            // read.
            recorderMappingCollection.FirstOrDefault(x => x.Key == recorderMappingInstanceIdentifier).Value.RecorderMapping.CompositeSessionIdentifier = (Guid)instanceIdentifier;
        }

        /// <summary>
        /// Gets the mappings for a specific recorder.
        /// </summary>
        /// <param name="recorderId">The recorder id.</param>
        /// <returns>Collection of <see cref="RecorderMappingItem"/></returns>
        public IEnumerable<IRecorderMappingItem> GetMappings(Guid recorderId)
        {
            // Copied to a list so callers get a snapshot unaffected by later changes.
            return recorderMappingCollection
                .Select(i => i.Value).Where(m => m.RecorderId == recorderId)
                .ToList();
        }

        /// <summary>
        /// Get all the mappings avaialble.
        /// </summary>
        /// <returns>IEnumerable{RecorderMappingItem}.</returns>
        public IEnumerable<IRecorderMappingItem> GetMappings()
        {
            return recorderMappingCollection
                .Select(i => i.Value)
                .ToList();
        }

        /// <summary>
        /// Deletes the mapping item.
        /// </summary>
        /// <param name="recorderMappingModel">The recorder mapping model.</param>
        /// <returns>RecorderMappingItem.</returns>
        private RecorderMappingItem DeleteMappingItem(RecorderMappingModel recorderMappingModel)
        {
            // Returns null when no mapping has this InstanceIdentifier.
            this.recorderMappingCollection.TryRemove(recorderMappingModel.InstanceIdentifier, out RecorderMappingItem oldRecorderMappingItem);
            return oldRecorderMappingItem;
        }

        private void HandleWorkbookModelProcessing(WorkbookModelProcessing obj)
        {
            recorderMappingCollection.Clear();
        }
        #endregion

        #region Private class
        /// <summary>
        /// Pairs a mapping model with its session container. Everything except the container is
        /// read live from the model, so Update calls show up through existing items.
        /// </summary>
        private class RecorderMappingItem : IRecorderMappingItem
        {
            #region Constructors
            public RecorderMappingItem(CompositeSessionContainerIdentifier compositeSessionContainerId, RecorderMappingModel recorderMapping)
            {
                CompositeSessionContainerId = compositeSessionContainerId;
                RecorderMapping = recorderMapping;
            }
            #endregion

            #region Properties
            public CompositeSessionContainerIdentifier CompositeSessionContainerId { get; }

            /// <summary>
            /// Derived from the model each time, so it reflects the latest UpdateCompositeSession.
            /// </summary>
            public CompositeSessionIdentifier CompositeSessionId => (CompositeSessionIdentifier)RecorderMapping.CompositeSessionIdentifier;

            public int Index => RecorderMapping.Index;

            public Guid InstanceIdentifier => RecorderMapping.InstanceIdentifier;

            public RecorderMode Mode => RecorderMapping.Mode;

            public Guid RecorderId => RecorderMapping.RecorderId;

            public AtlasColor RecorderColor => RecorderMapping.RecorderColor;

            public bool PromoteToPrimary => RecorderMapping.PromoteToPrimary;

            internal RecorderMappingModel RecorderMapping { get; }
            #endregion
        }
        #endregion Private class
    }
}
