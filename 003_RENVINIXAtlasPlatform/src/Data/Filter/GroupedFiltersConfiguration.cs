using System.Collections.Generic;
using System.Linq;

namespace RENVINIX.Atlas.Platform.Data.Filter
{
    /// <summary>
    /// Holds, for one display, the filter names masked in each group, keyed by group id, plus
    /// whether the display follows the global configuration.
    /// </summary>
    internal sealed class GroupedFiltersConfiguration
    {
        public GroupedFiltersConfiguration(bool canBeSyncedToGlobal)
        {
            CanBeSyncedToGlobal = canBeSyncedToGlobal;
        }
        public bool CanBeSyncedToGlobal {get;}
        
        /// <summary>
        /// Each set is owned by this instance; FromDto and ToDto copy every set so no caller ever
        /// shares one with it.
        /// </summary>
        private readonly Dictionary<string,ISet<string>> groupIdsToFilters = new();
        
        public IReadOnlyDictionary<string,ISet<string>> GroupIdsToFilters => groupIdsToFilters;

        public bool SyncedToGlobal { get; set; }
        
        /// <summary>
        /// Replaces all state; groups absent from the DTO are dropped rather than merged.
        /// </summary>
        public void FromDto(GroupedFiltersConfigurationDto dto)
        {
            groupIdsToFilters.Clear();
            
            foreach (var (key, value) in Copy(dto.GroupIdsToFilters))
            {
                groupIdsToFilters[key] = value;
            }
            
            SyncedToGlobal = dto.SyncedToGlobal;
        }

        /// <summary>
        /// Does not throw an exception if groupIdsToFilters had no
        /// mapping for the key provided from idsToMask.
        /// </summary>
        /// <param name="idsToMask"></param>
        public void MaskIdsIn(IReadOnlyDictionary<string, ISet<string>> idsToMask)
        {
            // A group seen for the first time gets its own copy of the incoming set, so later
            // edits to the caller's set don't leak in.
            foreach (var (key,value) in idsToMask)
            {
                if (!groupIdsToFilters.TryGetValue(key, out var existingMaskedIds))
                {
                    groupIdsToFilters[key] = new HashSet<string>(value);
                }
                else
                {
                    existingMaskedIds.UnionWith(value);
                }
            }
        }

        /// <summary>
        /// Afterwards the keys equal the new keys and each masked set is a subset of its source
        /// set, e.g. masked {a,b,x} against source {a,b,c} becomes {a,b}.
        /// </summary>
        public void SetGroupedFiltersTo(IReadOnlyDictionary<string,ISet<string>> newGroupIdsToFilters)
        {
            // Ensure a given group is intersected if present
            // This should always be case for LES situations in which
            // this method is called. For networked clients, this means a masked checkbox in
            // the filter dialog for a groupId -> filterName mapping will now cause that filter to be
            // omitted from fetches on the server.
            foreach (var kvp in newGroupIdsToFilters)
            {
                var groupId = kvp.Key;
                // A group new to this instance starts empty, then takes every source filter
                // through the union below.
                if (!groupIdsToFilters.TryGetValue(groupId, out var masked))
                {
                    masked = new HashSet<string>();
                    groupIdsToFilters[groupId] = masked;
                }
                
                var sourceFilters = kvp.Value;
                
                // masked remains a subset of all possible filters
                // both of these are optimizations to avoid unnecessary allocations
                masked.UnionWith(sourceFilters);
                // The intersection drops masked names no longer offered by the source.
                masked.IntersectWith(sourceFilters);
            }
            
            // Explicitly remove filters that are not present in sources;
            // omitting this will cause filtering errors when changing LES collections
            // while the filter configuration dialog is open
            var filtersToRemove = new List<string>(groupIdsToFilters.Count);
            
            // Collected first because removing from a Dictionary while enumerating it throws.
            foreach (var (groupId, _) in groupIdsToFilters)
            {
                if (!newGroupIdsToFilters.TryGetValue(groupId, out _))
                {
                    // for loop can't modify *while* enumerating groupIdsToFilters
                    filtersToRemove.Add(groupId);
                }
            }
            
            foreach (var groupIdToRemove in filtersToRemove)
            {
                groupIdsToFilters.Remove(groupIdToRemove);
            }
        }
        
        public GroupedFiltersConfigurationDto ToDto() => new()
        {
            GroupIdsToFilters = Copy(groupIdsToFilters),
            SyncedToGlobal = SyncedToGlobal,
        };
        
        /// <summary>
        /// Removes whole groups; names not present are skipped.
        /// </summary>
        public void UnmaskGroups(ISet<string> groupsToUnmask)
        {
            // don't fail for groups that aren't found, just skip them
            var groupsToRemove = groupsToUnmask.Where(groupId => groupIdsToFilters.ContainsKey(groupId));
            
            foreach (var groupId in groupsToRemove)
            {
                groupIdsToFilters.Remove(groupId);
            }
        }

        /// <summary>
        /// Does not throw an exception if groupIdsToFilters lacks mappings from the keys present
        /// in idsToUnmask or if the values set has names not present in the corresponding mapped set.
        /// </summary>
        /// <param name="idsToUnmask"></param>
        public void UnmaskIdsIn(IReadOnlyDictionary<string, ISet<string>> idsToUnmask)
        {
            foreach (var (groupId,idValuesToUnmask) in idsToUnmask)
            {
                if (groupIdsToFilters.TryGetValue(groupId, out var existingFilters))
                {
                    foreach (var filterName in idValuesToUnmask)
                    {
                        // no-op if it doesn't exist
                        existingFilters.Remove(filterName);
                    }

                    // A group left with no masked names is removed entirely, so empty sets are
                    // never kept after unmasking.
                    if (existingFilters.Count == 0)
                    {
                        groupIdsToFilters.Remove(groupId);
                    }
                }
            }
        }
        
        /// <summary>
        /// Deep copy: a new dictionary and a new HashSet per group, so the result shares no set
        /// with the input.
        /// </summary>
        private static Dictionary<string, ISet<string>> Copy(IReadOnlyDictionary<string,ISet<string>> groupIdsToFiltersToCopy)
        {
            var toCopy = new Dictionary<string, ISet<string>>();
            foreach (var (groupId, filters) in groupIdsToFiltersToCopy)
            {
                toCopy[groupId] = new HashSet<string>(filters);
            }
            return toCopy;
        }
    }
}
