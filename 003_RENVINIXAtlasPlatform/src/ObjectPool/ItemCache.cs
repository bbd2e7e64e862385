using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Platform.Interfaces.ObjectPool;
#if GXDEBUG
#endif
using System;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;

namespace RENVINIX.Atlas.Platform.ObjectPool
{
    internal class ItemCache<T> : IItemCache<T> where T : ICacheableItem
    {
        private readonly Func<int, T> itemCreatePredicate;
        private readonly ConcurrentQueue<T> releasedItems;

        public ItemCache(Func<int, T> itemCreatePredicate)
        {
            this.itemCreatePredicate = itemCreatePredicate;
            releasedItems = new ConcurrentQueue<T>();
        }

        public T GetItem(int maxLength)
        {
            if (releasedItems.TryDequeue(out T item))
            {
                if (item.MaxLength < maxLength)
                {
                    // Item is not large enough to accommodate max length
                    item.Realloc(maxLength);
                }

                item.Reset();
            }
            else
            {
                item = itemCreatePredicate(maxLength);
                item.Released += HandleItemReleased;
            }

            return item;
        }

        private void HandleItemReleased(object sender, EventArgs eventArgs)
        {
            releasedItems.Enqueue((T)sender);
        }
    }
}
