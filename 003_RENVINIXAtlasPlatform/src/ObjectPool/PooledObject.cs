/*
 * Wraps an object taken from an ObjectPool so that a using block gives it back: the constructor
 * runs the allocator at once and keeps the releaser, and Dispose passes the object to that
 * releaser. The static Create overloads pair each supported pool, for a StringBuilder or a
 * collection, with its matching Allocator and Releaser, which call the pool's AllocateAndClear and
 * ClearAndFree. Create is reached through a constructed PooledObject type, but that type's T plays
 * no part in what it returns.
 */
using RENVINIX.Atlas.Api.ObjectPool;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Text;

namespace RENVINIX.Atlas.Platform.ObjectPool
{
    [ExcludeFromCodeCoverage]
    internal struct PooledObject<T> : IDisposable where T : class
    {
        private readonly ObjectPool<T> pool;
        private readonly Action<ObjectPool<T>, T> releaser;

        public PooledObject( ObjectPool<T> pool, Func<ObjectPool<T>, T> allocator, Action<ObjectPool<T>, T> releaser )
        {
            // Assigns every field first, which a struct constructor must do before it can use the
            // Object property setter.
            this = default;
            this.pool = pool;
            // The object is taken from the pool here, so building the struct already holds a
            // pooled instance.
            Object = allocator( pool );
            this.releaser = releaser;
        }

        public T Object
        {
            get;
            private set;
        }

        public void Dispose()
        {
            // Object is null after the first Dispose, so a second Dispose on the same instance
            // does not release it again.
            if (Object != null)
            {
                releaser( pool, Object );
                Object = null;
            }
        }

        /// <summary>
        /// The overload is chosen by the pool's element type; for example, an
        /// ObjectPool&lt;Stack&lt;int&gt;&gt; binds to the Stack overload with TItem as int.
        /// </summary>
        public static PooledObject<StringBuilder> Create( ObjectPool<StringBuilder> pool )
        {
            return new PooledObject<StringBuilder>( pool, Allocator, Releaser );
        }

        public static PooledObject<Stack<TItem>> Create<TItem>( ObjectPool<Stack<TItem>> pool )
        {
            return new PooledObject<Stack<TItem>>( pool, Allocator<TItem>, Releaser<TItem> );
        }

        public static PooledObject<Queue<TItem>> Create<TItem>( ObjectPool<Queue<TItem>> pool )
        {
            return new PooledObject<Queue<TItem>>( pool, Allocator<TItem>, Releaser<TItem> );
        }

        public static PooledObject<HashSet<TItem>> Create<TItem>( ObjectPool<HashSet<TItem>> pool )
        {
            return new PooledObject<HashSet<TItem>>( pool, Allocator<TItem>, Releaser<TItem> );
        }

        public static PooledObject<Dictionary<TKey, TValue>> Create<TKey, TValue>( ObjectPool<Dictionary<TKey, TValue>> pool )
        {
            return new PooledObject<Dictionary<TKey, TValue>>( pool, Allocator<TKey, TValue>, Releaser<TKey, TValue> );
        }

        public static PooledObject<List<TItem>> Create<TItem>( ObjectPool<List<TItem>> pool )
        {
            return new PooledObject<List<TItem>>( pool, Allocator<TItem>, Releaser<TItem> );
        }

        /// <summary>
        /// Allocator and Releaser are overload pairs; the method group passed in Create converts to
        /// the one whose pool parameter matches.
        /// </summary>
        private static StringBuilder Allocator( ObjectPool<StringBuilder> pool )
        {
            return pool.AllocateAndClear();
        }

        private static void Releaser( ObjectPool<StringBuilder> pool, StringBuilder sb )
        {
            pool.ClearAndFree( sb );
        }

        private static Stack<TItem> Allocator<TItem>( ObjectPool<Stack<TItem>> pool )
        {
            return pool.AllocateAndClear<TItem>();
        }

        private static void Releaser<TItem>( ObjectPool<Stack<TItem>> pool, Stack<TItem> obj )
        {
            pool.ClearAndFree<TItem>( obj );
        }

        private static Queue<TItem> Allocator<TItem>( ObjectPool<Queue<TItem>> pool )
        {
            return pool.AllocateAndClear<TItem>();
        }

        private static void Releaser<TItem>( ObjectPool<Queue<TItem>> pool, Queue<TItem> obj )
        {
            pool.ClearAndFree<TItem>( obj );
        }

        private static HashSet<TItem> Allocator<TItem>( ObjectPool<HashSet<TItem>> pool )
        {
            return pool.AllocateAndClear<TItem>();
        }

        private static void Releaser<TItem>( ObjectPool<HashSet<TItem>> pool, HashSet<TItem> obj )
        {
            pool.ClearAndFree<TItem>( obj );
        }

        private static Dictionary<TKey, TValue> Allocator<TKey, TValue>( ObjectPool<Dictionary<TKey, TValue>> pool )
        {
            return pool.AllocateAndClear<TKey, TValue>();
        }

        private static void Releaser<TKey, TValue>( ObjectPool<Dictionary<TKey, TValue>> pool, Dictionary<TKey, TValue> obj )
        {
            pool.ClearAndFree<TKey, TValue>( obj );
        }

        private static List<TItem> Allocator<TItem>( ObjectPool<List<TItem>> pool )
        {
            return pool.AllocateAndClear<TItem>();
        }

        /// <summary>
        /// Same pairing for List pools, used by the last Create overload.
        /// </summary>
        private static void Releaser<TItem>( ObjectPool<List<TItem>> pool, List<TItem> obj )
        {
            pool.ClearAndFree<TItem>( obj );
        }
    }
}
