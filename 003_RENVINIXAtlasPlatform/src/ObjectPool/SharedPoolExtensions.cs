/*
 * Extension methods for object pools of StringBuilder and of the generic collections: each
 * collection type gets allocate-and-clear, clear-and-free and a PooledObject wrapper. Allocation
 * clears the object, so a pooled object comes out empty even if it was returned without clearing.
 * Freeing clears it and limits retained memory with the shared threshold before handing it back to
 * the pool. The last method wraps a pool of any reference type, with no clearing.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using RENVINIX.Atlas.Api.ObjectPool;

namespace RENVINIX.Atlas.Platform.ObjectPool
{
    [ExcludeFromCodeCoverage]
    internal static class SharedPoolExtensions
    {
        /// <summary>
        /// Bounds memory kept in pooled objects: StringBuilder and List capacities are cut to it,
        /// and HashSet, Stack and Queue are trimmed when their count exceeded it. Dictionaries with
        /// more entries are not returned to the pool at all.
        /// </summary>
        private const int Threshold = 512;

        #region StringBuilder

        public static StringBuilder AllocateAndClear(this ObjectPool<StringBuilder> pool)
        {
            var result = pool.Allocate();
            result.Clear();
            return result;
        }

        /// <summary>
        /// A null builder is ignored; otherwise capacity above the threshold is cut, e.g. 2048
        /// drops to 512, before the builder returns to the pool.
        /// </summary>
        public static void ClearAndFree(this ObjectPool<StringBuilder> pool, StringBuilder sb)
        {
            if (sb == null)
            {
                return;
            }

            sb.Clear();
            if (sb.Capacity > Threshold)
            {
                sb.Capacity = Threshold;
            }

            pool.Free(sb);
        }

        /// <summary>
        /// For a StringBuilder pool, this overload is chosen over the general one at the end,
        /// because it is more specific.
        /// </summary>
        public static PooledObject<StringBuilder> GetPooledObject(this ObjectPool<StringBuilder> pool)
        {
            return PooledObject<StringBuilder>.Create(pool);
        }

        #endregion

        #region HashSet

        public static HashSet<T> AllocateAndClear<T>(this ObjectPool<HashSet<T>> pool)
        {
            var result = pool.Allocate();
            result.Clear();
            return result;
        }

        public static void ClearAndFree<T>(this ObjectPool<HashSet<T>> pool, HashSet<T> set)
        {
            if (set == null)
            {
                return;
            }

            // The count must be read before Clear, because afterwards it is 0 and the threshold
            // test could never pass.
            var size = set.Count;
            set.Clear();
            if (size > Threshold)
            {
                set.TrimExcess();
            }

            pool.Free(set);
        }

        public static PooledObject<HashSet<TItem>> GetPooledObject<TItem>(this ObjectPool<HashSet<TItem>> pool)
        {
            return PooledObject<HashSet<TItem>>.Create(pool);
        }

        #endregion

        #region Stack

        public static Stack<T> AllocateAndClear<T>(this ObjectPool<Stack<T>> pool)
        {
            var result = pool.Allocate();
            result.Clear();
            return result;
        }

        public static void ClearAndFree<T>(this ObjectPool<Stack<T>> pool, Stack<T> set)
        {
            if (set == null)
            {
                return;
            }

            var size = set.Count;
            set.Clear();
            if (size > Threshold)
            {
                set.TrimExcess();
            }

            pool.Free(set);
        }

        public static PooledObject<Stack<TItem>> GetPooledObject<TItem>(this ObjectPool<Stack<TItem>> pool)
        {
            return PooledObject<Stack<TItem>>.Create(pool);
        }

        #endregion

        #region Queue

        public static Queue<T> AllocateAndClear<T>(this ObjectPool<Queue<T>> pool)
        {
            var result = pool.Allocate();
            result.Clear();
            return result;
        }

        public static void ClearAndFree<T>(this ObjectPool<Queue<T>> pool, Queue<T> set)
        {
            if (set == null)
            {
                return;
            }

            var size = set.Count;
            set.Clear();
            if (size > Threshold)
            {
                set.TrimExcess();
            }

            pool.Free(set);
        }

        public static PooledObject<Queue<TItem>> GetPooledObject<TItem>(this ObjectPool<Queue<TItem>> pool)
        {
            return PooledObject<Queue<TItem>>.Create(pool);
        }

        #endregion

        #region Dictionary

        public static Dictionary<TKey, TValue> AllocateAndClear<TKey, TValue>(
            this ObjectPool<Dictionary<TKey, TValue>> pool)
        {
            var result = pool.Allocate();
            result.Clear();
            return result;
        }

        public static void ClearAndFree<TKey, TValue>(
            this ObjectPool<Dictionary<TKey, TValue>> pool,
            Dictionary<TKey, TValue> map)
        {
            if (map == null)
            {
                return;
            }

            // A map with more than 512 entries is left uncleared and not pooled, so the garbage
            // collector reclaims it.
            if (map.Count > Threshold)
            {
                return;
            }

            map.Clear();
            pool.Free(map);
        }

        public static PooledObject<Dictionary<TKey, TValue>> GetPooledObject<TKey, TValue>(
            this ObjectPool<Dictionary<TKey, TValue>> pool)
        {
            return PooledObject<Dictionary<TKey, TValue>>.Create(pool);
        }

        #endregion

        #region List

        public static List<T> AllocateAndClear<T>(this ObjectPool<List<T>> pool)
        {
            var result = pool.Allocate();
            result.Clear();
            return result;
        }

        public static void ClearAndFree<T>(this ObjectPool<List<T>> pool, List<T> list)
        {
            if (list == null)
            {
                return;
            }

            // Clearing comes first, because Capacity cannot be set below Count.
            list.Clear();
            if (list.Capacity > Threshold)
            {
                list.Capacity = Threshold;
            }

            pool.Free(list);
        }

        public static PooledObject<List<TItem>> GetPooledObject<TItem>(this ObjectPool<List<TItem>> pool)
        {
            return PooledObject<List<TItem>>.Create(pool);
        }

        #endregion

        #region General

        /// <summary>
        /// Unlike the typed overloads, these delegates only allocate and free, so the object comes
        /// out in whatever state it was freed in.
        /// </summary>
        public static PooledObject<T> GetPooledObject<T>(this ObjectPool<T> pool) where T : class
        {
            return new PooledObject<T>(pool, p => p.Allocate(), (p, o) => p.Free(o));
        }

        #endregion
    }
}
