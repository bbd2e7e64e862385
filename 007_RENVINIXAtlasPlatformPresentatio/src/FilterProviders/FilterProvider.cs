/*
 * Keeps grouped-filter configurations keyed by filter ID and persists them in the current workbook
 * under the FilterType key. They are loaded in the constructor and again on each WorkbookLoaded
 * signal. Every change goes through NotifyNewFiltersAvailable, which writes the whole dictionary
 * back to the workbook before raising NewFiltersAvailable. When a filter ID is synced to global,
 * the mask and unmask calls act on the global entry instead. Callers only receive deep copies of
 * the stored sets.
 */
using System.Reactive.Disposables;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Data;
using RENVINIX.Atlas.Api.Data.Filter;
using RENVINIX.Atlas.Api.Presentation.FilterProviders;
using RENVINIX.Atlas.Api.Presentation.Workbooks;
using RENVINIX.Atlas.Api.Signals;
using RENVINIX.Atlas.Platform.Data.Filter;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.FilterProviders
{
    internal class FilterProvider : IFilterProvider
    {
        /// <summary>
        /// These constants name the constructor flag: registered IDs may sync to global, but the
        /// global entry itself may not.
        /// </summary>
        private const bool CanBeSyncedToGlobal = true;
        private const bool CannotBeSyncedToGlobal = false;
        private readonly IDefinitionProvider definitionProvider;
        private readonly CompositeDisposable disposables = new CompositeDisposable();
        private readonly IWorkbookService workbookService;

        /// <summary>
        /// Shared by every method and holding the global entry as well. On a workbook load, the
        /// entries are replaced by stored values or reset to empty configurations.
        /// </summary>
        protected readonly IDictionary<string, GroupedFiltersConfiguration> FilterIdsToGroupedFiltersConfigs;

        /// <summary>
        /// The workbook is read here, so workbookService.CurrentWorkbook must already exist. The
        /// WorkbookLoaded subscription lives in disposables and ends in Dispose.
        /// </summary>
        public FilterProvider(ISignalBus signalBus, IWorkbookService workbookService, IDefinitionProvider definitionProvider, string filterType)
        {
            this.workbookService = workbookService;
            this.definitionProvider = definitionProvider;
            FilterType = filterType;
            FilterIdsToGroupedFiltersConfigs = new Dictionary<string, GroupedFiltersConfiguration>();
            InitializeAllFilters();

            disposables.AddSubscription<WorkbookLoaded>(signalBus, HandleWorkbookLoaded);
        }

        /// <summary>
        /// Reloads from the new workbook; registered IDs that have no stored entry are reset to
        /// empty configurations.
        /// </summary>
        private void HandleWorkbookLoaded(WorkbookLoaded payload)
        {
            InitializeAllFilters();
        }

        /// <summary>
        /// Raised only when RegisterGroupedFiltersId adds an ID it has not seen before.
        /// </summary>
        public event EventHandler FilterRegistered;

        public event EventHandler<FilteredArgs> NewFiltersAvailable;

        public string FilterType { get; set; }

        public void Dispose()
        {
            disposables.Dispose();
        }

        /// <summary>
        /// Returns a copy of each entry's group-to-ID map, global included, regardless of each
        /// entry's sync flag.
        /// </summary>
        public IDictionary<string, IReadOnlyDictionary<string, ISet<string>>> GetAllFilters()
        {
            var result = new Dictionary<string, IReadOnlyDictionary<string, ISet<string>>>();
            foreach (var kvp in FilterIdsToGroupedFiltersConfigs)
            {
                result[kvp.Key] = Copy(kvp.Value.GroupIdsToFilters);
            }

            return result;
        }

        /// <summary>
        /// Throws InvalidOperationException for an unregistered ID. A synced ID gets a copy of the
        /// global filters, and the result records that it was synced.
        /// </summary>
        public GroupedFiltersResult GetGroupedFiltersToUseFor(string filterId)
        {
            var config = GetGroupedFiltersConfigurationFor(filterId);
            var filters = config.SyncedToGlobal ? GetGlobalGroupedFilters() : config.GroupIdsToFilters;
            return new GroupedFiltersResult(config.SyncedToGlobal, Copy(filters));
        }

        /// <summary>
        /// Each group ID is expanded into all IDs of that application group through
        /// definitionProvider. When the filter is synced, both the masked config and the ID passed
        /// to listeners switch to the global entry, so listeners see the global ID, not the
        /// caller's.
        /// </summary>
        public void MaskGroups(string filterId, ISet<string> groupIds)
        {
            var config = GetGroupedFiltersConfigurationFor(filterId);
            if (config.SyncedToGlobal)
            {
                filterId = GroupedFiltersConstants.GlobalFiltersId;
                config = FilterIdsToGroupedFiltersConfigs[GroupedFiltersConstants.GlobalFiltersId];
            }

            var groupIdsToFilters = new Dictionary<string, ISet<string>>();
            foreach (var groupId in groupIds)
            {
                var assetIds = definitionProvider.GetAllIdsForApplicationGroup(groupId);
                groupIdsToFilters[groupId] = new HashSet<string>(assetIds);
            }

            config.MaskIdsIn(groupIdsToFilters);
            NotifyNewFiltersAvailable(filterId);
        }

        /// <summary>
        /// Uses the same redirect as MaskGroups: a synced filter masks the global entry and
        /// notifies under the global ID.
        /// </summary>
        public void MaskIds(string filterId, IReadOnlyDictionary<string, ISet<string>> groupIdsToFilters)
        {
            var config = GetGroupedFiltersConfigurationFor(filterId);
            if (config.SyncedToGlobal)
            {
                filterId = GroupedFiltersConstants.GlobalFiltersId;
                config = FilterIdsToGroupedFiltersConfigs[GroupedFiltersConstants.GlobalFiltersId];
            }

            config.MaskIdsIn(groupIdsToFilters);
            NotifyNewFiltersAvailable(filterId);
        }

        /// <summary>
        /// Overwrites the target's grouped filters with the source's and notifies only the target.
        /// Equal IDs throw, while a missing source or target returns silently without writing.
        /// </summary>
        public void MigrateFilter(string fromFilterId, string toFilterId)
        {
            if (fromFilterId == toFilterId)
            {
                throw new InvalidOperationException("Migrating filters must specify two different filters.");
            }

            if (!FilterIdsToGroupedFiltersConfigs.TryGetValue(fromFilterId, out var groupedFiltersConfig))
            {
                return;
            }

            if (!FilterIdsToGroupedFiltersConfigs.TryGetValue(toFilterId, out var globalGroupedFiltersConfig))
            {
                return;
            }

            globalGroupedFiltersConfig.SetGroupedFiltersTo(groupedFiltersConfig.GroupIdsToFilters);
            NotifyNewFiltersAvailable(toFilterId);
        }

        /// <summary>
        /// Registering an ID twice changes nothing and raises no event. A new entry may sync to
        /// global, and registering does not write to the workbook.
        /// </summary>
        public void RegisterGroupedFiltersId(string filterId)
        {
            if (filterId == GroupedFiltersConstants.GlobalFiltersId)
            {
                throw new ArgumentException($@"Grouped filters ID cannot be an empty string.");
            }

            if (!FilterIdsToGroupedFiltersConfigs.TryGetValue(filterId, out _))
            {
                FilterIdsToGroupedFiltersConfigs.Add(filterId, new GroupedFiltersConfiguration(CanBeSyncedToGlobal));
                FilterRegistered?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Unknown IDs are ignored here, whereas the mask and unmask methods throw for them.
        /// </summary>
        public void SetGroupedFilters(string filterId, IReadOnlyDictionary<string, ISet<string>> groupedFilters)
        {
            if (TryGetGroupedFiltersConfigurationFor(filterId, out _))
            {
                var config = GetGroupedFiltersConfigurationFor(filterId);
                config.SetGroupedFiltersTo(groupedFilters);
                NotifyNewFiltersAvailable(filterId);
            }
        }

        /// <summary>
        /// If the flag already has the requested value, it returns early, so there is no workbook
        /// write and no event.
        /// </summary>
        public void SetGroupedFiltersSyncedToGlobal(string filterId, bool syncedToGlobal)
        {
            if (TryGetGroupedFiltersConfigurationFor(filterId, out _))
            {
                var config = GetGroupedFiltersConfigurationFor(filterId);

                if (config.SyncedToGlobal == syncedToGlobal)
                {
                    return;
                }

                config.SyncedToGlobal = syncedToGlobal;
                NotifyNewFiltersAvailable(filterId);
            }
        }

        /// <summary>
        /// Returns a snapshot with copied sets; for an unknown ID it returns false with a null
        /// configuration.
        /// </summary>
        public bool TryGetGroupedFiltersConfigurationFor(
            string filterId,
            out ReadOnlyGroupedFiltersConfiguration readonlyGroupedFiltersConfig)
        {
            if (!FilterIdsToGroupedFiltersConfigs.TryGetValue(filterId, out var mutableConfig))
            {
                readonlyGroupedFiltersConfig = null;
                return false;
            }

            readonlyGroupedFiltersConfig = new ReadOnlyGroupedFiltersConfiguration(
                mutableConfig.CanBeSyncedToGlobal,
                mutableConfig.SyncedToGlobal, Copy(mutableConfig.GroupIdsToFilters)
            );
            return true;
        }

        /// <summary>
        /// A synced filter unmasks the global entry, and listeners get the global ID.
        /// </summary>
        public void UnmaskGroups(string filterId, ISet<string> groupIds)
        {
            var config = GetGroupedFiltersConfigurationFor(filterId);
            if (config.SyncedToGlobal)
            {
                filterId = GroupedFiltersConstants.GlobalFiltersId;
                config = FilterIdsToGroupedFiltersConfigs[GroupedFiltersConstants.GlobalFiltersId];
            }

            config.UnmaskGroups(groupIds);
            NotifyNewFiltersAvailable(filterId);
        }

        /// <summary>
        /// Uses the same redirect as UnmaskGroups, but removes only the listed IDs per group.
        /// </summary>
        public void UnmaskIds(string filterId, IReadOnlyDictionary<string, ISet<string>> groupIdsToFilters)
        {
            var config = GetGroupedFiltersConfigurationFor(filterId);
            if (config.SyncedToGlobal)
            {
                filterId = GroupedFiltersConstants.GlobalFiltersId;
                config = FilterIdsToGroupedFiltersConfigs[GroupedFiltersConstants.GlobalFiltersId];
            }

            config.UnmaskIdsIn(groupIdsToFilters);
            NotifyNewFiltersAvailable(filterId);
        }

        /// <summary>
        /// Each set is copied into a new HashSet, so adding to a returned set (for example, group
        /// "g" with {"a"}) never changes the stored set.
        /// </summary>
        private static Dictionary<string, ISet<string>> Copy(IReadOnlyDictionary<string, ISet<string>> groupedFiltersToCopy)
        {
            var result = new Dictionary<string, ISet<string>>();
            foreach (var (key, value) in groupedFiltersToCopy)
            {
                result[key] = new HashSet<string>(value);
            }

            return result;
        }

        /// <summary>
        /// The dictionary indexer throws KeyNotFoundException if no entry exists at this key.
        /// </summary>
        private IReadOnlyDictionary<string, ISet<string>> GetGlobalGroupedFilters()
        {
            return FilterIdsToGroupedFiltersConfigs[string.Empty].GroupIdsToFilters;
        }

        /// <summary>
        /// Any lookup through this helper makes an unregistered ID fail loudly instead of creating
        /// an entry.
        /// </summary>
        private GroupedFiltersConfiguration GetGroupedFiltersConfigurationFor(string filterId)
        {
            if (!FilterIdsToGroupedFiltersConfigs.TryGetValue(filterId, out var config))
            {
                throw new InvalidOperationException("Filter ID is not registered for grouped filters.");
            }

            return config;
        }

        /// <summary>
        /// Called on startup of a new document as well as when the workbook is loaded / reloaded
        /// This reads the data we persisted into the workbook (serialized filter configuration) and deserializes it to
        /// populate the dictionary of filters.
        /// </summary>
        private void InitializeAllFilters()
        {
            // A fresh SerializableFilterConfiguration is filled from the stored text, and each
            // loaded entry builds a new configuration below.
            var serializedFilterConfiguration = workbookService.CurrentWorkbook.GetValue(FilterType, string.Empty);
            var configuration = new SerializableFilterConfiguration();
            configuration.FromSerializableInstance(serializedFilterConfiguration);

            // The stored global entry is rebuilt as non-syncable; every other stored ID may sync.
            var dictionaryOfFilterConfig = configuration.Filters.ToDictionary(x => x.Key, x =>
            {
                var filter = new GroupedFiltersConfiguration(x.Key != GroupedFiltersConstants.GlobalFiltersId);
                filter.FromDto(x.Value);
                return filter;
            });
            // Keys are snapshotted with ToList. Registered IDs missing from the workbook get empty
            // configurations, so filters from a previous workbook do not carry over.
            foreach (var key in FilterIdsToGroupedFiltersConfigs.Keys.ToList())
            {
                if (!dictionaryOfFilterConfig.ContainsKey(key))
                {
                    dictionaryOfFilterConfig[key] = new GroupedFiltersConfiguration(key != GroupedFiltersConstants.GlobalFiltersId);
                }
            }

            // Update our dictionary - make sure to notify globalfilterchanged event listeners
            if (dictionaryOfFilterConfig.Count > 0)
            {
                foreach (var (key, value) in dictionaryOfFilterConfig)
                {
                    // Stored entries overwrite matching keys, while registered IDs that are absent
                    // from the workbook are reset to empty configurations.
                    FilterIdsToGroupedFiltersConfigs[key] = value;
                }

                // Each notification rewrites the whole dictionary, so loading stored keys A, B and
                // the global entry causes two workbook writes and two events.
                foreach (var key in dictionaryOfFilterConfig.Keys)
                {
                    // No need to notify about the global filter
                    if (key != GroupedFiltersConstants.GlobalFiltersId)
                    {
                        NotifyNewFiltersAvailable(key);
                    }
                }
            }

            // Guarantees a non-syncable global entry even after loading an empty workbook, so the
            // redirects in the mask and unmask methods can find it.
            if (!FilterIdsToGroupedFiltersConfigs.TryGetValue(GroupedFiltersConstants.GlobalFiltersId,
                    out _))
            {
                FilterIdsToGroupedFiltersConfigs[GroupedFiltersConstants.GlobalFiltersId] =
                    new GroupedFiltersConfiguration(CannotBeSyncedToGlobal);
            }
        }

        /// <summary>
        /// Writing happens before raising the event, so listeners that read the workbook see the
        /// updated filters.
        /// </summary>
        protected void NotifyNewFiltersAvailable(string filterId)
        {
            // Workbook changed
            WriteToCurrentWorkbook();

            var args = new FilteredArgs(filterId);
            NewFiltersAvailable?.Invoke(this, args);
        }

        private void WorkbookServiceHandleWorkbookModelLoaded(object sender, WorkbookEventArgs args)
        {
            InitializeAllFilters();
        }

        // Writes out the serialized dictionary into the workbook.
        private void WriteToCurrentWorkbook()
        {
            // Every entry is serialized, including the global entry and empty ones, and the result
            // replaces the workbook value in full.
            var filters = new Dictionary<string, GroupedFiltersConfigurationDto>();
            foreach (var key in FilterIdsToGroupedFiltersConfigs.Keys)
            {
                filters[key] = FilterIdsToGroupedFiltersConfigs[key].ToDto();
            }

            var dtoToSerialize = new SerializableFilterConfiguration
            {
                Filters = filters
            };

            workbookService.CurrentWorkbook.SetValue(FilterType, dtoToSerialize.ToSerializableInstance());
        }
    }
}
