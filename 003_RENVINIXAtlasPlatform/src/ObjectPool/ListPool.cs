/*
 * Hands out List<T> instances from the shared default pool for that list type; callers pair
 * Allocate with Free.
 */
using System.Collections.Generic;

namespace RENVINIX.Atlas.Platform.ObjectPool
{
    internal static class ListPool
    {
        public static List<T> Allocate<T>()
        {
            return SharedPools.Default<List<T>>().AllocateAndClear();
        }

        public static void Free<T>(List<T> list)
        {
            SharedPools.Default<List<T>>().ClearAndFree(list);
        }
    }
}
