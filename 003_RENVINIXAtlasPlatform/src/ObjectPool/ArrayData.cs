using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.ObjectPool;
#if GXDEBUG
#endif

namespace RENVINIX.Atlas.Platform.ObjectPool
{
    internal class ArrayData<T> : NotifyingDisposableBase, IArrayData<T>
    {
        public ArrayData(int maxSize)
        {
            Alloc(maxSize);
        }

        public T[] Data
        {
            get;
            private set;
        }

        public int MaxSize
        {
            get;
            private set;
        }

        public int Size { get; set; }

        public void Clear()
        {
            Size = 0;
        }

        public void Realloc(int maxSize)
        {
            Alloc(maxSize);
        }

        protected override void OnDisposeManagedResources()
        {
            Data = null;
        }

        private void Alloc(int maxSize)
        {
            if (MaxSize >= maxSize && Data != null)
            {
                // Reallocation not required
                return;
            }

            MaxSize = maxSize;
            Data = new T[MaxSize];
        }
    }
}
