/*
 * Contract for a provider that keeps grouped filters per filter id, each a map from group to a set
 * of ids. It supports masking, migration between ids, syncing to global and change events.
 */
using System;
using System.Collections.Generic;
using RENVINIX.Atlas.Api.Data.Filter;

namespace RENVINIX.Atlas.Api.Presentation.FilterProviders
{
    /// <summary>
    /// Represents the filter provider for a specific display.
    /// </summary>
    public interface IFilterProvider
    {
        event EventHandler FilterRegistered;

        event EventHandler<FilteredArgs> NewFiltersAvailable;

        string FilterType { get; set; }
        /// <summary>
        /// Returns each filter id paired with its group-to-ids map.
        /// </summary>
        IDictionary<string, IReadOnlyDictionary<string, ISet<string>>> GetAllFilters();

        GroupedFiltersResult GetGroupedFiltersToUseFor(string filterId);

        /// <summary>
        /// Masks whole groups, while MaskIds masks chosen ids within named groups; UnmaskGroups and
        /// UnmaskIds are their counterparts.
        /// </summary>
        void MaskGroups(string filterId, ISet<string> groups);

        void MaskIds(string filterId, IReadOnlyDictionary<string, ISet<string>> groupAndIds);

        void MigrateFilter(string fromfilterId, string toFilterId);

        void RegisterGroupedFiltersId(string filterId);

        void SetGroupedFilters(string filterId, IReadOnlyDictionary<string, ISet<string>> groupedFilters);

        void SetGroupedFiltersSyncedToGlobal(string filterId, bool syncedToGlobal);

        bool TryGetGroupedFiltersConfigurationFor(string filterId, out ReadOnlyGroupedFiltersConfiguration readonlyGroupedFiltersConfig);

        void UnmaskGroups(string filterId, ISet<string> groups);

        void UnmaskIds(string filterId, IReadOnlyDictionary<string, ISet<string>> groupAndIds);
    }
}
