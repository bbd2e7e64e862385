using System;
using System.Threading;

namespace RENVINIX.Atlas.Platform.ObjectPool
{
    /// <summary>
    /// A small lock-free pool: Allocate takes a stored instance or makes a new one, Free stores it
    /// back while a slot is free and otherwise leaves it to the garbage collector.
    /// </summary>
    internal class ObjectPool<T> where T : class
    {
        private readonly Func<T> factory;
        private readonly T[] items;

        public ObjectPool(Func<T> factory)
            : this(factory, Environment.ProcessorCount * 2)
        {
        }

        public ObjectPool(Func<T> factory, int size)
        {
            this.factory = factory;
            this.items = new T[size];
        }

        public T Allocate()
        {
            for (var i = 0; i < this.items.Length; i++)
            {
                var item = this.items[i];
                if (item != null && Interlocked.CompareExchange(ref this.items[i], null, item) == item)
                {
                    return item;
                }
            }

            return this.factory();
        }

        public void Free(T obj)
        {
            for (var i = 0; i < this.items.Length; i++)
            {
                if (this.items[i] == null && Interlocked.CompareExchange(ref this.items[i], obj, null) == null)
                {
                    return;
                }
            }
        }
    }
}
