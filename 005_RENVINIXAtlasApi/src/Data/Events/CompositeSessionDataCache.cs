using System;
using System.Collections.Generic;
using RENVINIX.Atlas.Api.Data.Events;

namespace RENVINIX.Atlas.Api.Data.Events
{
    /// <summary>
    /// Used by CompositeSessionController for Events
    /// </summary>
    public class CompositeSessionDataCache
    {
        /// <summary>
        /// Starts with empty collections and a zero count. The collections are only filled, never
        /// replaced, since their setters are private. EventCount is separate from them and is not
        /// kept in step.
        /// </summary>
        public CompositeSessionDataCache()
        {
            EventCount = 0;
            UniqueTimestamps = new List<long>();
            EventDataUniqueEntries = new HashSet<String>();
            SortedEventItems = new List<SessionEventItem>();
        }

        /// <summary>
        /// Count of events in this Composite Session
        /// </summary>
        public int EventCount { get; set; }

        /// <summary>
        /// Unique set of events, used to determine duplicates before processing.
        /// </summary>
        public HashSet<string> EventDataUniqueEntries { get; private set; }

        //For event processing.
        public List<SessionEventItem> SortedEventItems { get; private set; }

        /// <summary>
        /// Timestamps set from events, for navigation.
        /// </summary>
        public List<long> UniqueTimestamps { get; private set; }
    }
}
