namespace System.Linq
{
    using System.Collections.Generic;

    /// <summary>
    /// Known standard extensions to the <see cref="ICollection{T}"/> interface.
    /// </summary>
    public static class CollectionExtensions
    {
        /// <summary>
        /// Gets a boolean indicating if the source has any element.
        /// </summary>
        /// <typeparam name="TSource">The type of the items in the source.</typeparam>
        /// <param name="source">The source.</param>
        /// <returns>True if there is any item in the source; otherwise false.</returns>
        public static bool Any<TSource>(this ICollection<TSource> source)
        {
            // This reads Count without enumerating, and is chosen over Enumerable.Any for
            // ICollection-typed variables.
            return source.Count > 0;
        }

        /// <summary>
        /// Gets the count of items in the enumerable.
        /// </summary>
        /// <typeparam name="TSource">The type of items in the enumerable.</typeparam>
        /// <param name="source">The enumerable object that has been enumerated.</param>
        /// <returns>The number of items in the enumerable.</returns>
        public static int Count<TSource>(this ICollection<TSource> source)
        {
            return source.Count;
        }

        /// <summary>
        /// Gets a boolean indicating if the source is empty.
        /// </summary>
        /// <typeparam name="TSource">The type of the items in the source.</typeparam>
        /// <param name="source">The source.</param>
        /// <returns>True if there is no item in the source; otherwise false.</returns>
        public static bool Empty<TSource>(this ICollection<TSource> source)
        {
            return source.Count == 0;
        }

        /// <summary>
        /// Removes first node that satisfiers the condition defined by the specified predicate.
        /// </summary>
        /// <typeparam name="T">The type of the elements of collection.</typeparam>
        /// <param name="linkedList">The linked list.</param>
        /// <param name="predicate">The condition to use to remove item.</param>
        /// <returns>True if item was removed; otherwise false.</returns>
        public static bool RemoveFirst<T>(this LinkedList<T> linkedList, Func<T, bool> predicate)
        {
            // Walk the nodes from the head and remove the first one whose value matches.
            for (var node = linkedList.First; node != null; node = node.Next)
            {
                if (predicate(node.Value))
                {
                    linkedList.Remove(node);
                    return true;
                }
            }

            return false;
        }
    }
}
