/*
 * A generic keyed cache contract with add, get, remove, clear and per-key reference counting.
 * Because TEntity must implement IKeyedEntity<TKey>, TryAdd takes only the entity.
 */
using RENVINIX.Atlas.Platform.Interfaces.Data.Adapters;
using System.Collections.Generic;

namespace RENVINIX.Atlas.Platform.Interfaces.Data.Sessions
{
    internal interface ISessionCache<TKey, TEntity> where TEntity : IKeyedEntity<TKey>
    {
        void Clear();
        void AddRefCount(TKey key);
        IList<TKey> GetAllKeys();
        bool TryAdd(TEntity session);
        bool TryGet(TKey key, out TEntity session);
        bool TryRemove(TKey key);
    }
}
