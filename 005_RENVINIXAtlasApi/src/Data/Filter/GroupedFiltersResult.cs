using System.Collections.Generic;

namespace RENVINIX.Atlas.Api.Data.Filter
{
    /// <summary>
    /// The result type of a <see cref="IGroupedFilters"/> group filter configuration operation.
    /// </summary>
    public sealed class GroupedFiltersResult
    {
        /// <summary>
        /// Initializes a new <see cref="GroupedFiltersResult"/>.
        /// </summary>
        public GroupedFiltersResult(bool syncedToGlobal, IReadOnlyDictionary<string, ISet<string>> groupIdsToFilters)
        {
            // The map is stored as given, not copied; its ISet values are mutable, so read-only
            // applies only to the dictionary.
            SyncedToGlobal = syncedToGlobal;
            GroupIdsToFilters = groupIdsToFilters;
        }

        /// <summary>
        /// A map of group identifier to a collection of filter identifiers.
        /// </summary>
        public IReadOnlyDictionary<string, ISet<string>> GroupIdsToFilters { get; }

        /// <summary>
        /// Whether the affected grid is synced to the session global grid or not.
        /// </summary>
        public bool SyncedToGlobal { get; }
    }
}
