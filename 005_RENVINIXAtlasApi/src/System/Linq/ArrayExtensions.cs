namespace System.Linq
{
    using System.Collections.Generic;

    /// <summary>
    /// Extensions to Array class.
    /// </summary>
    public static class ArrayExtensions
    {
        /// <summary>
        /// Gets a boolean indicating if the source has any element.
        /// </summary>
        /// <typeparam name="TSource">The type of the items in the source.</typeparam>
        /// <param name="source">The source.</param>
        /// <returns>True if there is any item in the source; otherwise false.</returns>
        public static bool Any<TSource>(this TSource[] source)
        {
            // The compiler prefers these T[] overloads over Enumerable's, so the calls read Length
            // without creating an enumerator.
            return source.Length > 0;
        }

        /// <summary>
        /// Count elements in an array without enumeration.
        /// </summary>
        /// <typeparam name="TSource">The array element type.</typeparam>
        /// <param name="source">The array to be counted.</param>
        /// <returns>The number of items in the array.</returns>
        public static int Count<TSource>(this TSource[] source)
        {
            return source.Length;
        }

        /// <summary>
        /// Gets a boolean indicating if the source is empty.
        /// </summary>
        /// <typeparam name="TSource">The type of the items in the source.</typeparam>
        /// <param name="source">The source.</param>
        /// <returns>True if there is no item in the source; otherwise false.</returns>
        public static bool Empty<TSource>(this TSource[] source)
        {
            return source.Length == 0;
        }

        /// <summary>
        /// Gets the first item in the source.
        /// </summary>
        /// <typeparam name="TSource">The type of the items in the source.</typeparam>
        /// <param name="source">The source.</param>
        /// <returns>The first item in the source.</returns>
        public static TSource First<TSource>(this TSource[] source)
        {
            // On an empty array this throws IndexOutOfRangeException, not the
            // InvalidOperationException that Enumerable.First throws.
            return source[0];
        }

        /// <summary>
        /// Gets the first item in the source or null if there is no item.
        /// </summary>
        /// <typeparam name="TSource">The type of the items in the source.</typeparam>
        /// <param name="source">The source.</param>
        /// <returns>The first item in the source or null if there is no item.</returns>
        public static TSource FirstOrDefault<TSource>(this TSource[] source)
        {
            // An empty array returns default(TSource): null for reference types and zero for
            // numeric types.
            return !source.Any() ? default(TSource) : source.First();
        }

        /// <summary>
        /// Gets the first item in the source that satisfies the predicate or null if there is no item.
        /// </summary>
        /// <typeparam name="TSource">The type of the items in the source.</typeparam>
        /// <param name="source">The source.</param>
        /// <param name="predicate">The condition to use to filter items.</param>
        /// <returns>The first item in the source that satisfies the predicate or null if there is no item.</returns>
        public static TSource FirstOrDefault<TSource>(this TSource[] source, Predicate<TSource> predicate)
        {
            // Array.Find returns default when nothing matches and throws ArgumentNullException for
            // a null predicate.
            return Array.Find(source, predicate);
        }

        /// <summary>
        /// Gets the last item in the source.
        /// </summary>
        /// <typeparam name="TSource">The type of the items in the source.</typeparam>
        /// <param name="source">The source.</param>
        /// <returns>The last item in the source.</returns>
        public static TSource Last<TSource>(this TSource[] source)
        {
            // On an empty array the index is -1, which throws IndexOutOfRangeException.
            return source[source.Length - 1];
        }

        /// <summary>
        /// Gets the last item in the source or null if there is no item.
        /// </summary>
        /// <typeparam name="TSource">The type of the items in the source.</typeparam>
        /// <param name="source">The source.</param>
        /// <returns>The last item in the source or null if there is no item.</returns>
        public static TSource LastOrDefault<TSource>(this TSource[] source)
        {
            return !source.Any() ? default(TSource) : source.Last();
        }

        /// <summary>
        /// Gets the last item in the source that satisfies the predicate or null if there is no item.
        /// </summary>
        /// <typeparam name="TSource">The type of the items in the source.</typeparam>
        /// <param name="source">The source.</param>
        /// <param name="predicate">The condition to use to filter items.</param>
        /// <returns>The last item in the source that satisfies the predicate or null if there is no item.</returns>
        public static TSource LastOrDefault<TSource>(this TSource[] source, Predicate<TSource> predicate)
        {
            // Array.FindLast scans from the end, so the match with the highest index wins.
            return Array.FindLast(source, predicate);
        }

        /// <summary>
        /// Slice an array into another array using array.Copy().
        /// </summary>
        /// <remarks>
        /// Note: that this doesn't throw any exceptions whatsoever, having a range larger than the array will just copy into the range.
        /// </remarks>
        /// <typeparam name="T">The array element type.</typeparam>
        /// <param name="source">The array to be sliced.</param>
        /// <param name="start">The start source index.</param>
        /// <param name="end">The end source index.</param>
        /// <returns>A new array from the source array indexes.</returns>
        public static T[] Slice<T>(this T[] source, int start, int end)
        {
            // An empty source returns early, before any index arithmetic.
            if (source.Length == 0)
            {
                return new T[0];
            }

            // end is inclusive. On a 10-element array, start 2 and end 4 copy 3 items; end 20 is
            // clamped to source.Length - start = 8.
            var desiredLength = Math.Min(end - start + 1, source.Length - start);
            var destinationArray = new T[desiredLength];
            Array.Copy(source, start, destinationArray, 0, desiredLength);
            return destinationArray;
        }

        /// <summary>
        /// Remove items from source array at specified indexes.
        /// </summary>
        /// <remarks>
        /// Note that the source array is not altered by this call.
        /// </remarks>
        /// <typeparam name="T">The array element type.</typeparam>
        /// <param name="source">The array to be sliced.</param>
        /// <param name="indexes">The ascending collection of indexes to be removed.</param>
        /// <returns>A new array from the source array with removed items.</returns>
        public static T[] RemoveAtIndexes<T>(this T[] source, IList<int> indexes)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            if (indexes == null)
            {
                throw new ArgumentNullException(nameof(indexes));
            }

            // Only the number of indexes sets the result length. For example, 5 items with indexes
            // {1,3} give 3 items. When indexes has as many entries as source or more, an empty
            // array is returned without checking the indexes.
            var newArrayLength = source.Length - indexes.Count;
            if (newArrayLength <= 0)
            {
                return Array.Empty<T>();
            }
            
            var newSource = new T[newArrayLength];
            var newIndex = 0;
            var removedIndex = 0;
            var indexCount = indexes.Count;

            for (var i = 0; i < source.Length; i++)
            {
                // indexes is walked in step with i, and each match consumes the next pending
                // index. For example, [a,b,c,d,e] with [1,3] gives [a,c,e].
                if (removedIndex < indexCount && i == indexes[removedIndex])
                {
                    removedIndex++;
                }
                else
                {
                    // A pending index below i was skipped over, which happens only when indexes
                    // repeat or are not ascending.
                    if (removedIndex < indexCount && indexes[removedIndex] < i)
                    {
                        throw new ArgumentException("indexes has duplicates or not in ascending order.");
                    }

                    newSource[newIndex++] = source[i];
                }
            }

            return newSource;
        }
    }
}
