/*
 * Serializable snapshot of a filtered-events consumer: the per-group sets of masked event ids plus
 * the global-sync flag.
 */
using System;
using System.Collections.Generic;

namespace RENVINIX.Atlas.Platform.Data.Events
{
    [Serializable]
    internal sealed class FilteredEventsConsumerDto
    {
        public Dictionary<string, ISet<string>> EventFilters { get; set; }
        public bool SyncedToGlobal { get; set; }
    }
}
