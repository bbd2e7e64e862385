using System.Collections.Generic;

namespace RENVINIX.Atlas.Api.Data.Filter
{
    /// <summary>
    /// Represents a read-only snapshot of a <see cref="IGroupedFilters"/> grouped filter configuration.
    /// </summary>
    public sealed class ReadOnlyGroupedFiltersConfiguration
    {
        /// <summary>
        /// Initializes a new <see cref="ReadOnlyGroupedFiltersConfiguration"/> instance.
        /// </summary>
        public ReadOnlyGroupedFiltersConfiguration(bool canBeSyncedToGlobal, bool syncedToGlobal, IReadOnlyDictionary<string, ISet<string>> groupIdsToFilters)
        {
            // The map is stored as given, so the snapshot is read-only only at the dictionary
            // level; anyone holding the ISet values can still change them. The two flags are
            // stored separately.
            CanBeSyncedToGlobal = canBeSyncedToGlobal;
            SyncedToGlobal = syncedToGlobal;
            GroupIdsToFilters = groupIdsToFilters;
        }

        /// <summary>
        /// Gets a value indicating whether this filter group can be synced to GlobalGroupFilters or not.
        /// </summary>
        public bool CanBeSyncedToGlobal { get; }

        /// <summary>
        /// Gets the filter identifier scoping data associated with this controller.
        /// Classic examples are PrimaryNFilters and OverlayNGroup2Filters.
        /// The "N" indicates the parameter set number.
        /// </summary>
        public IReadOnlyDictionary<string, ISet<string>> GroupIdsToFilters { get; }

        /// <summary>
        /// Gets whether or not this controller is synced to the global filters of its session.
        /// </summary>
        public bool SyncedToGlobal { get; }
    }
}
