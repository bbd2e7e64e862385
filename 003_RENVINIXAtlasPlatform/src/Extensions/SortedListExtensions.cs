using System;
using System.Collections.Generic;
using System.Linq;

namespace RENVINIX.Atlas.Platform.Extensions
{
    /// <summary>
    /// Search helpers for sorted lists. They return -1, or default, when no key is greater than or
    /// equal to the one given.
    /// </summary>
    internal static class SortedListExtensions
    {
        /// <summary>
        ///     Assumes that the keys are sorted in ascending order
        /// </summary>
        public static TU FindFirstElementWithIndexGreaterThanOrEqualTo<T, TU>(this SortedList<T, TU> sortedList, T key)
        {
            var index = BinarySearch(sortedList.Keys, key);
            if (index == -1)
            {
                return default;
            }

            return sortedList.Values[index];
        }

        /// <summary>
        ///     Assumes that the keys are sorted in ascending order
        /// </summary>
        public static int FindFirstIndexGreaterThanOrEqualTo<T, TU>(this SortedList<T, TU> sortedList, T key)
        {
            return BinarySearch(sortedList.Keys, key);
        }


        /// <summary>
        ///     Finds the index of the first element with value greater than or equal to the provided value
        ///     In the case of multiple occurence of that value, we just return the first index.
        /// </summary>
        private static int BinarySearch<T>(IList<T> list, T value)
        {
            // Returns -1 for an empty list, and also when the value is greater than the last key,
            // so the loop below always has a candidate.
            if (list == null) throw new ArgumentNullException(@"Provided list is null");

            if (list.Count == 0)
            {
                return -1;
            }

            var comparer = Comparer<T>.Default;
            if (comparer.Compare(value, list.Last()) > 0)
            {
                return -1;
            }

            var low = 0;
            var high = list.Count - 1;

            // high can drop to low - 1, so the loop may end on a neighbour of the match. The check
            // after the loop corrects for this. For example, keys [1,3,5] and value 4 end with low
            // at 2, which holds 5.
            while (low < high)
            {
                var middleElement = low + (high - low) / 2;

                if (comparer.Compare(list[middleElement], value) < 0)
                {
                    low = middleElement + 1;
                }
                else
                {
                    high = middleElement - 1;
                }
            }

            if (comparer.Compare(list[low], value) < 0)
            {
                low++;
            }

            // After low++ this can only be true if low has moved past the last element.
            if (low >= list.Count)
            {
                return -1;
            }

            return low;
        }
    }
}
