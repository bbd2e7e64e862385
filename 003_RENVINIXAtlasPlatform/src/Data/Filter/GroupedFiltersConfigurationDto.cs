using System;
using System.Collections.Generic;

namespace RENVINIX.Atlas.Platform.Data.Filter
{
    /// <summary>
    /// Plain data shape for persistence; GroupIdsToFilters is null until set, and FromDto
    /// enumerates it without a null check.
    /// </summary>
    [Serializable]
    internal sealed class GroupedFiltersConfigurationDto
    {
        public Dictionary<string,ISet<string>> GroupIdsToFilters {get;set;}
        public bool SyncedToGlobal { get; set; }
    }
}
