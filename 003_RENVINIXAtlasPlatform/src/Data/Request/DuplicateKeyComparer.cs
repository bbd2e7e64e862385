using System;
using System.Collections.Generic;

namespace RENVINIX.Atlas.Platform.Data.Request
{
    /// <summary>
    /// SortedList allowing duplicates
    /// </summary>
    /// <typeparam name="TKey"></typeparam>
    class DuplicateKeyComparer<TKey> : IComparer<TKey> where TKey : IComparable
    {
        public int Compare(TKey x, TKey y)
        {
            var result = x.CompareTo(y);

            // Equal keys are reported as greater, so Compare never returns 0. A SortedList then
            // stores duplicates, but lookups or removal by key never find a match.
            if (result == 0)
                return 1;   // Handle equality as beeing greater
            else
                return result;
        }
    }
}
