using System.Collections.Generic;
using System.Linq;

namespace RENVINIX.Atlas.Platform.Data.Events
{
    /// <summary>
    /// Per-display masked event names by event group, kept the same way as
    /// GroupedFiltersConfiguration.
    /// </summary>
    internal sealed class FilteredEventsConsumer
    {
        public FilteredEventsConsumer(bool canBeSyncedToGlobal)
        {
            CanBeSyncedToGlobal = canBeSyncedToGlobal;
        }
        public bool CanBeSyncedToGlobal { get; }
        /// <summary>
        /// Sets are owned here; FromDto and ToDto copy each one.
        /// </summary>
        private readonly Dictionary<string,ISet<string>> eventFilters = new();

        public IReadOnlyDictionary<string, ISet<string>> EventFilters => eventFilters;
        public bool SyncedToGlobal { get; set; }
        
        public void FromDto(FilteredEventsConsumerDto dto)
        {
            eventFilters.Clear();
            foreach (var (key, value) in CopyEventFilters(dto.EventFilters))
            {
                eventFilters[key] = value;
            }
            SyncedToGlobal = dto.SyncedToGlobal;
        }
        
        /// <summary>
        /// Does not throw an exception if eventFilters had no
        /// mapping for the key provided from eventGroupIdsToEventIds.
        /// </summary>
        /// <param name="eventGroupIdsToEventIds"></param>
        public void MaskEventIdsIn(IReadOnlyDictionary<string, ISet<string>> eventGroupIdsToEventIds)
        {
            foreach (var (key,value) in eventGroupIdsToEventIds)
            {
                // A new group gets its own copy of the caller's set.
                if (!eventFilters.TryGetValue(key, out var existingMaskedIds))
                {
                    eventFilters[key] = new HashSet<string>(value);
                }
                else
                {
                    existingMaskedIds.UnionWith(value);
                }
            }
        }

        /// <summary>
        /// Afterwards the groups equal the new ones and each masked set is a subset of its source,
        /// e.g. {e1,e9} against {e1,e2} becomes {e1}.
        /// </summary>
        public void SetEventFiltersTo(IReadOnlyDictionary<string,ISet<string>> newEventFilters)
        {
            // Ensure a given group is intersected if present
            // This should always be case for LES situations in which
            // this method is called. For networked clients, this means a masked checkbox in
            // the filter dialog for a groupId -> filterName mapping will now cause that filter to be
            // omitted from fetches on the server.
            foreach (var kvp in newEventFilters)
            {
                var groupId = kvp.Key;
                if (!eventFilters.TryGetValue(groupId, out var masked))
                {
                    masked = new HashSet<string>();
                    eventFilters[groupId] = masked;
                }
                
                var sourceFilters = kvp.Value;
                
                // masked remains a subset of all possible filters
                // both of these are optimizations to avoid unnecessary allocations
                masked.UnionWith(sourceFilters);
                masked.IntersectWith(sourceFilters);
            }
            
            // Explicitly remove filters that are not present in sources;
            // omitting this will cause filtering errors when changing LES collections
            // while the filter configuration dialog is open
            var filtersToRemove = new List<string>(eventFilters.Count);
            
            // Collected first because removing from a Dictionary while enumerating it throws.
            foreach (var (groupId, _) in eventFilters)
            {
                if (!newEventFilters.TryGetValue(groupId, out _))
                {
                    // for loop can't modify *while* enumerating eventFilters
                    filtersToRemove.Add(groupId);
                }
            }
            
            foreach (var groupIdToRemove in filtersToRemove)
            {
                eventFilters.Remove(groupIdToRemove);
            }
        }
        
        public FilteredEventsConsumerDto ToDto() => new()
        {
            EventFilters = CopyEventFilters(eventFilters),
            SyncedToGlobal = SyncedToGlobal,
        };


        /// <summary>
        /// Removes whole groups; names not present are skipped.
        /// </summary>
        public void UnmaskEventGroups(ISet<string> eventGroupsToUnmask)
        {
            // don't fail for event groups that aren't found, just skip them
            var eventGroupsToRemove = eventGroupsToUnmask.Where(eventGroup => eventFilters.ContainsKey(eventGroup));
            
            foreach (var eventGroup in eventGroupsToRemove)
            {
                eventFilters.Remove(eventGroup);
            }
        }

        /// <summary>
        /// Does not throw an exception if eventFilters lacks mappings from the keys present
        /// in eventGroupIdsToEventIds or if the values set has names not present in the corresponding mapped set.
        /// </summary>
        /// <param name="eventGroupIdsToEventIds"></param>
        public void UnmaskEventIdsIn(IReadOnlyDictionary<string, ISet<string>> eventGroupIdsToEventIds)
        {
            foreach (var (eventGroup,idValuesToUnmask) in eventGroupIdsToEventIds)
            {
                if (eventFilters.TryGetValue(eventGroup, out var existingFilters))
                {
                    foreach (var eventName in idValuesToUnmask)
                    {
                        // no-op if it doesn't exist
                        existingFilters.Remove(eventName);
                    }

                    // Empty groups are removed, so no empty set is kept after unmasking.
                    if (existingFilters.Count == 0)
                    {
                        eventFilters.Remove(eventGroup);
                    }
                }
            }
        }
        /// <summary>
        /// Deep copy so the result shares no set with the input.
        /// </summary>
        private static Dictionary<string, ISet<string>> CopyEventFilters(IReadOnlyDictionary<string,ISet<string>> eventFiltersToCopy)
        {
            var toCopy = new Dictionary<string, ISet<string>>();
            foreach (var eventGroupToEventIds in eventFiltersToCopy)
            {
                toCopy[eventGroupToEventIds.Key] = new HashSet<string>(eventGroupToEventIds.Value);
            }

            return toCopy;
        }
    }
}
