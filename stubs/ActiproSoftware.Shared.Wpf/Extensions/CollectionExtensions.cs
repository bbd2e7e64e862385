// Stands in for the ActiproSoftware.Windows.Extensions namespace (WPF control suite, shared part): plain stand-in.
using System;
using System.Collections.Generic;

namespace ActiproSoftware.Windows.Extensions
{
    /// <summary>
    /// Extension methods for collections.
    /// </summary>
    public static class CollectionExtensions
    {
        /// <summary>
        /// Adds the items to the collection, one by one, in order.
        /// </summary>
        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            if (collection == null)
            {
                throw new ArgumentNullException(nameof(collection));
            }

            if (items == null)
            {
                return;
            }

            foreach (var item in items)
            {
                collection.Add(item);
            }
        }
    }
}
