namespace RENVINIX.Atlas.Platform.Data.Sessions
{
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using Interfaces.Data.Adapters;
    using Interfaces.Data.Sessions;

    /// <summary>
    /// A cache for loaded <see cref="IKeyedEntity{TKey}"/> objects
    /// </summary>
    /// <typeparam name="TKey">The type of keys for the cached objects</typeparam>
    /// <typeparam name="TEntity">The type of keyed entities to cache</typeparam>
    /// <remarks>
    /// So long as the cache is used to cache data loaded from a session file, all access to the cached
    /// data needs to be interlocked with the entry being removed from the cache due to the session file
    /// being closed. A bug previously existed where a cached item could be removed whilst being analysed,
    /// resulting in this exception
    ///
    /// mscorlib
    /// System.ObjectDisposedException: Cannot access a disposed object.
    /// Object name: 'System.Data.SQLite.SQLiteDataReader'.
    ///    at System.Data.SQLite.SQLiteDataReader.VerifyForGetData()
    ///    at System.Data.SQLite.SQLiteDataReader.GetValue(Int32 i)
    ///    at System.Data.SQLite.SQLiteDataReader.get_Item(Int32 i)
    ///    at System.Data.SQLite.SQLiteDataReader.get_Item(String name)
    ///    at PRIDETIX.SqlRace.Domain.Statistic.<AsEnumerable>d__20.MoveNext()
    /// </remarks>
    internal sealed class SessionCache<TKey, TEntity> : ISessionCache<TKey, TEntity>
        where TEntity : IKeyedEntity<TKey>
    {
        /// <summary>
        /// Entries and their reference counts are kept in two maps that are updated separately, so
        /// a reader can briefly see one without the other.
        /// </summary>
        private readonly ConcurrentDictionary<TKey, TEntity> cacheItemsByKey =
            new ConcurrentDictionary<TKey, TEntity>();

        private readonly ConcurrentDictionary<TKey, SessionRefCount> cacheItemsByKeyCount =
            new ConcurrentDictionary<TKey, SessionRefCount>();

        private readonly object refCountLock = new object();

        /// <summary>
        /// A key that is not cached is ignored and no reference is added for it.
        /// </summary>
        public void AddRefCount(TKey key)
        {
            lock (refCountLock)
            {
                if (cacheItemsByKeyCount.TryGetValue(key, out var refCount))
                {
                    refCount.Increment();
                }
            }
        }

        public void Clear()
        {
            cacheItemsByKey.Clear();
            cacheItemsByKeyCount.Clear();
        }

        public IList<TKey> GetAllKeys()
        {
            return cacheItemsByKey.Keys.ToList();
        }

        /// <summary>
        /// Adding a key that is already cached only raises its count; the entity passed in is
        /// discarded and the cached one is kept.
        /// </summary>
        public bool TryAdd(TEntity session)
        {
            lock (refCountLock)
            {
                if (cacheItemsByKeyCount.TryGetValue(session.Key, out var refCount))
                {
                    refCount.Increment();
                    return true;
                }
            }
            // Two threads can both miss the lookup above; only the one whose count is stored also
            // stores its entity.
            if (cacheItemsByKeyCount.TryAdd(session.Key, new SessionRefCount()))
            {
                return cacheItemsByKey.TryAdd(session.Key, session);
            }
            return false;
        }

        public bool TryGet(TKey key, out TEntity session)
        {
            return cacheItemsByKey.TryGetValue(key, out session);
        }

        /// <summary>
        /// Returns true only when the last reference is released and the entry is removed; for
        /// example with a count of 3 it takes two calls that return false before a third call
        /// removes the entry.
        /// </summary>
        public bool TryRemove(TKey key)
        {
            if (!cacheItemsByKeyCount.TryGetValue(key, out var refCount))
            {
                return false;
            }
            lock (refCountLock)
            {
                if (refCount.Count > 1)
                {
                    refCount.Decrement();
                    return false;
                }
                if (cacheItemsByKey.TryRemove(key, out _))
                {
                    return cacheItemsByKeyCount.TryRemove(key, out _);
                }
                return false;
            }
        }
    }
}
