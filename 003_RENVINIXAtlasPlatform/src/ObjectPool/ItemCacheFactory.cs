/*
 * Builds caches on request: each Create call returns a separate ItemCache that uses the given
 * delegate to make new items when none can be reused.
 */
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Platform.Interfaces.ObjectPool;
using System;
using System.Diagnostics.CodeAnalysis;

namespace RENVINIX.Atlas.Platform.ObjectPool
{
    [ExcludeFromCodeCoverage]
    internal sealed class ItemCacheFactory : IItemCacheFactory
    {
        public IItemCache<T> Create<T>(Func<int, T> itemCreatePredicate) where T : ICacheableItem
        {
            IItemCache<T> itemCache = new ItemCache<T>(itemCreatePredicate);

            return itemCache;
        }
    }
}
