/*
 * Fills a dictionary with one empty entry per key: InitializeArray clears it first and gives each
 * key a fresh array of the given size, while InitializeList adds empty lists to whatever is
 * already there.
 */
using System.Collections.Generic;

namespace RENVINIX.Atlas.Platform.Extensions
{
    internal static class DictionaryExtensions
    {
        public static IDictionary<TKey, TValue[]> InitializeArray<TValue, TKey>(this IDictionary<TKey, TValue[]> target, TKey[] keys, int size)
        {
            target.Clear();
            for (int i = 0; i < keys.Length; i++)
            {
                target.Add(keys[i], new TValue[size]);
            }

            return target;
        }

        public static IDictionary<TV, IList<T>> InitializeList<T, TV>(this IDictionary<TV, IList<T>> target, TV[] keys)
        {
            for (int i = 0; i < keys.Length; i++)
            {
                // Add throws if a key is already present or repeats within keys.
                target.Add(keys[i], new List<T>(0));
            }

            return target;
        }
    }
}
