using RENVINIX.Atlas.Api.ObjectPool;
#if GXDEBUG
#endif
using System;
using System.Collections.Concurrent;

namespace RENVINIX.Atlas.Platform.ObjectPool
{
    internal sealed class ManagedArrayDataCache<T> : IManagedArrayDataCache<T>
    {
        private readonly ConcurrentQueue<ManagedArrayData<T>> releasedManagedArrayDataItems;

        public ManagedArrayDataCache()
        {
            releasedManagedArrayDataItems = new ConcurrentQueue<ManagedArrayData<T>>();
        }

        public IManagedArrayData<T> GetManagedArrayData(int maxSize, bool clearArray = false)
        {
            if (releasedManagedArrayDataItems.TryDequeue(out ManagedArrayData<T> managedArrayData))
            {
                if (managedArrayData.MaxSize < maxSize)
                {
                    managedArrayData.Realloc(maxSize);
                }

                managedArrayData.Reset();

                if (clearArray)
                {
                    Array.Clear(managedArrayData.Data, 0, maxSize);
                }
            }
            else
            {
                managedArrayData = new ManagedArrayData<T>(maxSize);
                managedArrayData.Released += HandleManagedArrayDataReleased;
            }

            return managedArrayData;
        }

        public void Clear()
        {
            while (releasedManagedArrayDataItems.TryDequeue(out ManagedArrayData<T> managedArrayData))
            {
                managedArrayData.Dispose();
            }
        }

        private void HandleManagedArrayDataReleased(object sender, EventArgs eventArgs)
        {
            releasedManagedArrayDataItems.Enqueue((ManagedArrayData<T>)sender);
        }
    }
}
