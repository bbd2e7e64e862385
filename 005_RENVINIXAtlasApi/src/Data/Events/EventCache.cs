using System.Collections.Generic;
using System.Linq;
using System.Threading;
using RENVINIX.Atlas.Api.Data.Sessions;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Api.Data.Events
{
    /// <summary>
    /// Cache class for event data
    /// </summary>
    /// <remarks>
    /// CompositeSessionDataCache and EventDataCache are thread specific classes
    /// and should only be set/accessed using the lock or read/write locks
    /// </remarks>
    internal class EventCache
    {
        /// <summary>
        /// Extra slots added when the caller's array is too small, so later calls of similar size
        /// can reuse it; e.g. a request for 40 items into an empty array yields length 1040.
        /// </summary>
        private const int ArrayResizeGrowCount = 1000;

        /// <summary>
        /// Guards cacheSessionData and every CompositeSessionDataCache inside it; updates take the
        /// write lock, range reads take the read lock.
        /// </summary>
        private readonly ReaderWriterLockSlim cacheLock;

        private readonly Dictionary<CompositeSessionKey, CompositeSessionDataCache> cacheSessionData;

        /// <summary>
        /// Second separator for names of the form "Id [info]", tried only when the colon split
        /// finds no id.
        /// </summary>
        private readonly string[] eventIdSplitString = new[] { " [" };

        internal EventCache()
        {
            this.cacheLock = new ReaderWriterLockSlim();
            this.cacheSessionData = new Dictionary<CompositeSessionKey, CompositeSessionDataCache>();
        }

        public void ClearCache(CompositeSessionKey compositeSessionKey)
        {
            this.cacheLock.EnterWriteLock();
            try
            {
                this.cacheSessionData.Remove(compositeSessionKey);
            }
            finally
            {
                this.cacheLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Updates the cache with the newly acquired event data.
        /// </summary>
        /// <param name="compositeSession">The composite session associated to the event data.</param>
        /// <param name="newEventData">The new event data.</param>
        /// <returns>The newly cached event item, or null if the event was not added.</returns>
        public SessionEventItem UpdateCache(ICompositeSessionController compositeSession, IEventData newEventData)
        {
            if (newEventData == null)
            {
                return null;
            }

            // Taken after the null check, so a null event never touches the lock.
            this.cacheLock.EnterWriteLock();

            try
            {
                // retrieve existing cache info already bound to the key.
                if (!this.cacheSessionData.TryGetValue(
                    compositeSession.Key,
                    out CompositeSessionDataCache sessionCache))
                {
                    //// no cache setup for the key, need to create one for this composite session.
                    sessionCache = new CompositeSessionDataCache();
                    // The cache is created lazily on first data, so a session with no events has
                    // no entry and range reads return 0 for it.
                    this.cacheSessionData.Add(
                        compositeSession.Key,
                        sessionCache);
                }

                return this.AddEventToCache(sessionCache, newEventData);
            }
            finally
            {
                this.cacheLock.ExitWriteLock();
            }
        }

        public bool UpdateCache(CompositeSessionKey compositeSessionKey, IReadOnlyCollection<IEventData> eventCollection)
        {
            this.cacheLock.EnterWriteLock();

            try
            {
                // retrieve existing cache info already bound to the key.
                if (!this.cacheSessionData.TryGetValue(
                    compositeSessionKey,
                    out CompositeSessionDataCache sessionCache))
                {
                    //// no cache setup for the key, need to create one for this composite session.
                    sessionCache = new CompositeSessionDataCache();
                    this.cacheSessionData.Add(
                        compositeSessionKey,
                        sessionCache);
                }

                // we should anticipate the total incoming new collection
                // to be bigger, so for the sake of less processing load.
                // we're making quick check for difference
                // recalculate each item if set at <= older collection items.
                // Add the newly added ones if any.
                if (eventCollection.Count == sessionCache.EventCount)
                {
                    return false;
                }

                var isModified = false;

                // ok, we got different set of count.
                foreach (var newItem in eventCollection)
                {
                    // Duplicates are rejected inside AddEventToCache, so re-sending the whole
                    // collection only adds the new items.
                    var addEventResult = this.AddEventToCache(sessionCache, newItem);
                    if (!isModified && addEventResult != null)
                    {
                        isModified = true;
                    }
                }

                return isModified;
            }
            finally
            {
                this.cacheLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Gets event data for a specified composite session for the specified time range.
        /// </summary>
        /// <param name="compositeSessionKey">The composite session key.</param>
        /// <param name="startTime">The start of the time range to get data for, inclusive.</param>
        /// <param name="endTime">The end of the time range to get data for, inclusive.</param>
        /// <param name="eventData"> A reference to an array to copy into. </param>
        internal int GetSortedEventDataForCompositeSession(
            CompositeSessionKey compositeSessionKey,
            long startTime,
            long endTime,
            ref SessionEventItem[] eventData)
        {
            this.cacheLock.EnterReadLock();
            try
            {
                if (!this.cacheSessionData.TryGetValue(
                    compositeSessionKey,
                    out CompositeSessionDataCache list))
                {
                    return 0;
                }

                // BinarySearch returns the index when found, otherwise the bitwise complement of
                // the next larger index; e.g. with timestamps {10, 20, 30}, searching 15 gives ~1
                // = -2.
                var first = list.UniqueTimestamps.BinarySearch(startTime);
                var last = list.UniqueTimestamps.BinarySearch(endTime);

                // The start is past the last timestamp, so nothing in range can exist.
                if (~first == list.UniqueTimestamps.Count)
                {
                    // request is outside the range, no data available.
                    return 0;
                }

                // The end is past the last timestamp, so the range is clamped to the final item.
                if (~last == list.UniqueTimestamps.Count)
                {
                    last = list.UniqueTimestamps.Count - 1;
                }

                // A start that was not found moves up to the next larger timestamp, keeping the
                // range inclusive.
                if (first < 0)
                {
                    first = ~first;
                }

                // An end that was not found resolves to the last timestamp below it, keeping the
                // range inclusive; e.g. {10, 20, 30} with end 25 gives last = 1.
                if (last < 0)
                {
                    last = ~last - 1;
                }

                var len = (last - first) + 1;
                // Non-positive when endTime is below startTime, or when both fall between the same
                // two timestamps.
                if (len <= 0)
                {
                    return 0;
                }

                // Relies on SortedEventItems being index-aligned with UniqueTimestamps; a mismatch
                // yields no data instead of an out-of-range copy.
                if (first + len > list.SortedEventItems.Count)
                {
                    return 0;
                }

                if (eventData.Length < len)
                {
                    // Will grow to requested length plus, to reduce number of resizing requests
                    // Each resize request does a memory copy of the entire data range
                    System.Array.Resize(ref eventData, len + ArrayResizeGrowCount);
                }

                // Only the first len slots are valid; any slots left over from the grow are not
                // overwritten here.
                list.SortedEventItems.CopyTo(first, eventData, 0, len);
                return len;
            }
            finally
            {
                this.cacheLock.ExitReadLock();
            }
        }

        /// <summary>
        /// Adds one event under the caller's write lock, keeping UniqueTimestamps and
        /// SortedEventItems the same length and in the same order. Returns null for null or
        /// duplicate input.
        /// </summary>
        private SessionEventItem AddEventToCache(CompositeSessionDataCache sessionCache, IEventData eventItem)
        {
            if (eventItem == null)
            {
                return null;
            }

            // verify unique event item...
            var eventDataIdentifier = UniqueEventIdInCollection(sessionCache, eventItem);
            // HashSet.Add returns false when the identifier is already present, which marks the
            // event as a duplicate.
            if (!sessionCache.EventDataUniqueEntries.Add(
                eventDataIdentifier))
            {
                // found already existing unique item.
                // skip this new one.
                return null; // does not processed.
            }

            sessionCache.EventCount++;

            /////////////////////////////////////////////////
            /// 
            /// Creation of unique timestamp
            /// 
            /////////////////////////////////////////////////

            var uniqueTimeStamp = eventItem.Timestamp;
            // Timestamps are bumped by one until free, so every cached item has a distinct key;
            // e.g. three events at 100 become 100, 101 and 102.
            while (sessionCache.UniqueTimestamps.Contains(uniqueTimeStamp))
            {
                uniqueTimeStamp++;
            }

            /////////////////////////////////////////////////
            /// 
            /// Addition to Unique Timestamps list
            /// 
            /////////////////////////////////////////////////
            int insertIndex = -1;

            // On an empty list the search below would give ~0 = -1 against a count of 0, so the
            // first entry is added directly.
            if (sessionCache.UniqueTimestamps.Count == 0)
            {
                // guard against unavailable entries in the list
                sessionCache.UniqueTimestamps.Add(
                    uniqueTimeStamp);
            }
            else
            {
                int timestampIndex = sessionCache.UniqueTimestamps.BinarySearch(
                    uniqueTimeStamp);
                // This holds only when the search result equals the count, meaning the new value
                // sorts after every entry; insertIndex then stays -1, which tells InsertOrAdd to
                // append.
                if (~timestampIndex == -sessionCache.UniqueTimestamps.Count)
                {
                    // the new timestamp is bigger than the last entry.
                    // so we add the new entry as last entry.

                    // no additional spacing during InsertOrAdd Function.
                    sessionCache.UniqueTimestamps.Add(
                        uniqueTimeStamp);
                }
                else if (timestampIndex < 0)
                {
                    // The same position is reused for the event item, so both lists stay aligned.
                    insertIndex = ~timestampIndex;
                    sessionCache.UniqueTimestamps.Insert(
                        insertIndex,
                        uniqueTimeStamp);
                }
            }

            /////////////////////////////////////////////////
            /// 
            /// Creation of cache event item
            /// 
            /////////////////////////////////////////////////

            SessionEventItem eventDataItem = this.CreateCacheEventItem(
                eventItem,
                uniqueTimeStamp);

            /////////////////////////////////////////////////
            /// 
            /// Addition to sorted Timestamps list
            /// 
            /////////////////////////////////////////////////
            sessionCache.SortedEventItems.InsertOrAdd(
                insertIndex,
                eventDataItem);

            return eventDataItem;
        }

        /// <summary>
        /// Splits Name into an id and display text, first on ':' and then on " [". When neither
        /// applies the id is empty and the whole name is used.
        /// </summary>
        private SessionEventItem CreateCacheEventItem(IEventData newEventItem, long uniqueTimeStamp)
        {
            string eventName = string.Empty;
            string eventInfo = newEventItem.Name;

            // search for the colon to get the id:
            string[] splitArgs = newEventItem.Name.Split(':');
            if (splitArgs.Length > 1)
            {
                if (splitArgs[0].Length > 0 &&
                    splitArgs[1].Length > 0)
                {
                    eventName = splitArgs[0];
                    // Skips the id and one delimiter character; e.g. "E1:Overheat" gives id "E1"
                    // and info "Overheat".
                    int infoStartIndex = eventName.Length + 1;
                    if (newEventItem.Name.Length > infoStartIndex)
                    {
                        eventInfo = newEventItem.Name.Substring(infoStartIndex, newEventItem.Name.Length - infoStartIndex);
                    }
                }
            }

            if (eventName == string.Empty)
            {
                // split the atlas recorded event name for it's display name and id
                splitArgs = newEventItem.Name.Split(this.eventIdSplitString, System.StringSplitOptions.None);
                if (splitArgs.Length > 1)
                {
                    if (splitArgs[0].Length > 0 &&
                        splitArgs[1].Length > 0)
                    {
                        eventName = splitArgs[0];
                        // Skips only one character of the two-character " [" delimiter, so "Id
                        // [x]" gives info "[x]".
                        int infoStartIndex = eventName.Length + 1;
                        if (newEventItem.Name.Length > infoStartIndex)
                        {
                            eventInfo = newEventItem.Name.Substring(infoStartIndex, newEventItem.Name.Length - infoStartIndex);
                        }
                    }
                }
            }

            // Lower-cased copies are stored so later searches need no per-comparison case folding.
            var searchName = eventInfo.ToLower();
            var searchGroupName = newEventItem.GroupName.ToLower();
            var searchId = eventName.ToLower();

            return new SessionEventItem(
                       newEventItem.Timestamp,
                       newEventItem.SessionEpoch,
                       uniqueTimeStamp,
                       eventInfo,
                       newEventItem.GroupName,
                       eventName,
                       newEventItem.DefinitionKey,
                       newEventItem.Priority,
                       searchName,
                       searchId,
                       searchGroupName,
                       newEventItem.FormattedData.ToList());

        }

        /// <summary>
        /// Duplicates are detected by timestamp, name and formatted data concatenated together, not
        /// by definition key or priority.
        /// </summary>
        private static string UniqueEventIdInCollection(CompositeSessionDataCache cacheItem, IEventData eventItemToEvaluate)
        {
            string uniqueId = eventItemToEvaluate.Timestamp.ToString() + eventItemToEvaluate.Name;

            uniqueId = eventItemToEvaluate.FormattedData.Aggregate(
                uniqueId,
                (current, formattedData) =>
                {
                    return current + formattedData;
                });
            return uniqueId;
        }
    }
}
