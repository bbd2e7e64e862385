/*
 * Creates a cache from a Func that takes an int and returns an item. T must implement
 * ICacheableItem.
 */
namespace RENVINIX.Atlas.Platform.Interfaces.ObjectPool
{
    using RENVINIX.Atlas.Api;
    using System;

    internal interface IItemCacheFactory
    {
        IItemCache<T> Create<T>(Func<int, T> itemCreatePredicate) where T : ICacheableItem;
    }
}
