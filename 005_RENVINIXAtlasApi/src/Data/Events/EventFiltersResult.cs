using System.Collections.Generic;
using System.Linq;

namespace RENVINIX.Atlas.Api.Data.Events
{
    /// <summary>
    /// Represents the result of fetching message filters. Includes message filters per group from atlas.config.json
    /// Also includes whether the filters are synced to the global filters
    /// </summary>
    public class EventFiltersResult
    {
        /// <summary>
        /// This class represents the result of fetching message filters.
        /// Includes message filters per group from atlas.config.json
        /// Also includes whether the filters are synced to the global filters
        /// </summary>
        public EventFiltersResult(bool syncedToGlobal, IReadOnlyDictionary<string, ISet<string>> eventFilters)
        {
            this.SyncedToGlobal = syncedToGlobal;
            this.EventFilters = eventFilters;
        }

        /// <summary>
        /// A dictionary of event group identifiers mapped to their respective list of events identifiers to exclude. 
        /// Example:
        /// 'Category 1' (group name) => {'Event Id 1', 'Event Id 2'} (list of event Ids)
        /// </summary>
        public IReadOnlyDictionary<string, ISet<string>> EventFilters { get; }

        /// <summary>
        /// Indicates whether the filters are synced to the global filters
        /// </summary>
        public bool SyncedToGlobal { get; }
    }
}
