namespace System.Linq
{
    using System.Collections.Generic;

    /// <summary>
    /// Known standard extensions to the <see cref="IList{T}"/> interface.
    /// </summary>
    public static class ListExtensions
    {
        /// <summary>
        /// Gets the first item in the source.
        /// </summary>
        /// <typeparam name="TSource">The type of the items in the source.</typeparam>
        /// <param name="source">The source.</param>
        /// <returns>The first item in the source.</returns>
        public static TSource First<TSource>(this IList<TSource> source)
        {
            // These overloads take precedence over LINQ's for IList variables and index directly
            // instead of enumerating. An empty List<T> throws ArgumentOutOfRangeException, not
            // InvalidOperationException.
            return source[0];
        }

        /// <summary>
        /// Gets the first item in the source.
        /// </summary>
        /// <typeparam name="TSource">The type of the items in the source.</typeparam>
        /// <param name="source">The source.</param>
        /// <returns>The first item in the source.</returns>
        public static TSource First<TSource>(this List<TSource> source)
        {
            // The List<T> overload calls List's indexer directly instead of going through the
            // IList interface.
            return source[0];
        }

        /// <summary>
        /// Gets the first item in the source that satisfies the predicate or null if there is no item.
        /// </summary>
        /// <typeparam name="TSource">The type of the items in the source.</typeparam>
        /// <param name="source">The source.</param>
        /// <param name="predicate">The condition to use to filter items.</param>
        /// <returns>The first item in the source that satisfies the predicate or null if there is no item.</returns>
        public static TSource FirstOrDefault<TSource>(this IList<TSource> source, Func<TSource, bool> predicate)
        {
            // Count is read once before the loop. The predicate must not add or remove items, or
            // the indexes shift and n goes stale.
            for (int i = 0, n = source.Count; i < n; i++)
            {
                var item = source[i];
                if (predicate(item))
                {
                    return item;
                }
            }

            // No match returns default(TSource), so a matching null or zero cannot be told apart
            // from no match.
            return default(TSource);
        }

        /// <summary>
        /// Gets the first item in the source that satisfies the predicate or null if there is no item.
        /// </summary>
        /// <typeparam name="TSource">The type of the items in the source.</typeparam>
        /// <param name="source">The source.</param>
        /// <param name="predicate">The condition to use to filter items.</param>
        /// <returns>The first item in the source that satisfies the predicate or null if there is no item.</returns>
        public static TSource FirstOrDefault<TSource>(this List<TSource> source, Func<TSource, bool> predicate)
        {
            // Same forward scan as the IList overload, using List's indexer directly.
            for (int i = 0, n = source.Count; i < n; i++)
            {
                var item = source[i];
                if (predicate(item))
                {
                    return item;
                }
            }

            return default(TSource);
        }

        /// <summary>
        /// Gets the first item in the source or null if there is no item.
        /// </summary>
        /// <typeparam name="TSource">The type of the items in the source.</typeparam>
        /// <param name="source">The source.</param>
        /// <returns>The first item in the source or null if there is no item.</returns>
        public static TSource FirstOrDefault<TSource>(this IList<TSource> source)
        {
            // This binds to CollectionExtensions.Any and the IList First above, so no enumerator
            // is created.
            return !source.Any() ? default(TSource) : source.First();
        }

        /// <summary>
        /// Gets the first item in the source or null if there is no item.
        /// </summary>
        /// <typeparam name="TSource">The type of the items in the source.</typeparam>
        /// <param name="source">The source.</param>
        /// <returns>The first item in the source or null if there is no item.</returns>
        public static TSource FirstOrDefault<TSource>(this List<TSource> source)
        {
            // On a List variable this binds to the List overload of First.
            return !source.Any() ? default(TSource) : source.First();
        }

        /// <summary>
        /// Gets the last item in the source.
        /// </summary>
        /// <typeparam name="TSource">The type of the items in the source.</typeparam>
        /// <param name="source">The source.</param>
        /// <returns>The last item in the source.</returns>
        public static TSource Last<TSource>(this IList<TSource> source)
        {
            // On an empty list Count - 1 is -1, which the indexer rejects.
            return source[source.Count - 1];
        }

        /// <summary>
        /// Gets the last item in the source.
        /// </summary>
        /// <typeparam name="TSource">The type of the items in the source.</typeparam>
        /// <param name="source">The source.</param>
        /// <returns>The last item in the source.</returns>
        public static TSource Last<TSource>(this List<TSource> source)
        {
            return source[source.Count - 1];
        }

        /// <summary>
        /// Gets the last item in the source or null if there is no item.
        /// </summary>
        /// <typeparam name="TSource">The type of the items in the source.</typeparam>
        /// <param name="source">The source.</param>
        /// <returns>The last item in the source or null if there is no item.</returns>
        public static TSource LastOrDefault<TSource>(this IList<TSource> source)
        {
            // An empty list returns default instead of throwing.
            return !source.Any() ? default(TSource) : source.Last();
        }

        /// <summary>
        /// Gets the last item in the source or null if there is no item.
        /// </summary>
        /// <typeparam name="TSource">The type of the items in the source.</typeparam>
        /// <param name="source">The source.</param>
        /// <returns>The last item in the source or null if there is no item.</returns>
        public static TSource LastOrDefault<TSource>(this List<TSource> source)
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
        public static TSource LastOrDefault<TSource>(this IList<TSource> source, Func<TSource, bool> predicate)
        {
            // Scans backwards, so the highest-index match is returned and the predicate stops at
            // the first hit from the end.
            for (int i = source.Count - 1; i >= 0; i--)
            {
                var item = source[i];
                if (predicate(item))
                {
                    return item;
                }
            }

            // No match returns default(TSource), the same as the forward overloads.
            return default(TSource);
        }

        /// <summary>
        /// Gets the last item in the source that satisfies the predicate or null if there is no item.
        /// </summary>
        /// <typeparam name="TSource">The type of the items in the source.</typeparam>
        /// <param name="source">The source.</param>
        /// <param name="predicate">The condition to use to filter items.</param>
        /// <returns>The last item in the source that satisfies the predicate or null if there is no item.</returns>
        public static TSource LastOrDefault<TSource>(this List<TSource> source, Func<TSource, bool> predicate)
        {
            for (int i = source.Count - 1; i >= 0; i--)
            {
                var item = source[i];
                if (predicate(item))
                {
                    return item;
                }
            }

            return default(TSource);
        }

        /// <summary>
        /// Gets the index of the first element in the source that satisfies the predicate or -1 if there is no item.
        /// </summary>
        /// <typeparam name="TSource">The type of the items in the source.</typeparam>
        /// <param name="source">The source.</param>
        /// <param name="predicate">The condition to use to filter items.</param>
        /// <returns>The index of the first element in the source that satisfies the predicate or -1 if there is no item.</returns>
        public static int FindIndex<TSource>(this IList<TSource> source, Func<TSource, bool> predicate)
        {
            // Returns the first matching index, or -1 when nothing matches, following
            // List<T>.FindIndex's convention.
            for (int i = 0, n = source.Count; i < n; i++)
            {
                var item = source[i];
                if (predicate(item))
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Gets the index of the first element in the source that satisfies the predicate or -1 if there is no item.
        /// </summary>
        /// <typeparam name="TSource">The type of the items in the source.</typeparam>
        /// <param name="source">The source.</param>
        /// <param name="predicate">The condition to use to filter items.</param>
        /// <returns>The index of the first element in the source that satisfies the predicate or -1 if there is no item.</returns>
        public static int FindIndex<TSource>(this List<TSource> source, Func<TSource, bool> predicate)
        {
            // Instance methods win over extensions, so for a List this overload is used only with
            // a Func<TSource, bool> variable, never with a lambda.
            for (int i = 0, n = source.Count; i < n; i++)
            {
                var item = source[i];
                if (predicate(item))
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Returns the element at a specified index in a source sequence.
        /// </summary>
        /// <typeparam name="TSource">The element type of the input list.</typeparam>
        /// <param name="source">The list collection.</param>
        /// <param name="index">The specified index, LINQ throws when greater than count, use this to have similar behavior.</param>
        /// <returns>The element at the specified index.</returns>
        public static TSource ElementAt<TSource>(this IList<TSource> source, int index)
        {
            // The indexer does the bounds check, so an out-of-range index throws as
            // Enumerable.ElementAt does.
            return source[index];
        }

        /// <summary>
        /// Returns the element at a specified index in a source sequence.
        /// </summary>
        /// <typeparam name="TSource">The element type of the input list.</typeparam>
        /// <param name="source">The list collection.</param>
        /// <param name="index">The specified index, LINQ throws when greater than count, use this to have similar behavior.</param>
        /// <returns>The element at the specified index.</returns>
        public static TSource ElementAt<TSource>(this List<TSource> source, int index)
        {
            return source[index];
        }
        
        /// <summary>
        /// Removes all elements in the list and calls TrimExcess to reduce backing buffer.
        /// </summary>
        /// <typeparam name="T">The element type of the list.</typeparam>
        /// <param name="list">The list to be trimmed.</param>
        public static void ClearAndTrimExcess<T>(this List<T> list)
        {
            // Clear keeps the capacity. TrimExcess then releases the buffer because the count is
            // zero, so these two calls must stay in this order.
            list.Clear();
            list.TrimExcess();
        }

        /// <summary>
        /// Removes all elements in the list and calls TrimExcess to reduce backing buffer.
        /// </summary>
        /// <typeparam name="T">The element type of the list.</typeparam>
        /// <param name="list">The list to be trimmed.</param>
        public static void ClearAndTrimExcess<T>(this IList<T> list)
        {
            // Any IList that is not a List<T> is cleared but not trimmed.
            if (list is List<T> concreteList)
            {
                ClearAndTrimExcess(concreteList);
            }
            else
            {
                list.Clear();
            }
        }

        /// <summary>
        /// Removes the all the elements that match the conditions defined by the specified predicate.
        /// </summary>
        /// <typeparam name="T">The type of the elements in the collection.</typeparam>
        /// <param name="list">The list collection to remove items.</param>
        /// <param name="match">The delegate that defines the conditions of the elements to remove.</param>
        /// <returns>The number of elements removed from the collection.</returns>
        public static int RemoveAll<T>(this IList<T> list, Predicate<T> match)
        {
            var count = 0;
            // Iterating from the end keeps RemoveAt from shifting items still to be checked. For
            // example, [1,2,2,3] with match 2 becomes [1,3] and returns 2.
            for (var i = list.Count - 1; i >= 0; i--)
            {
                if (match(list[i]))
                {
                    ++count;
                    list.RemoveAt(i);
                }
            }

            return count;
        }

        /// <summary>
        /// Sets the capacity to the actual number of elements in the <see cref="List{T}"/>.
        /// </summary>
        /// <typeparam name="T">The element type of the list.</typeparam>
        /// <param name="list">The list to be trimmed.</param>
        public static void TrimExcess<T>(this IList<T> list)
        {
            // Any IList that is not a List<T> is left unchanged.
            if (list is List<T> concreteList)
            {
                concreteList.TrimExcess();
            }
        }

        /// <summary>
        /// Check equality between two collections with a key selector.
        /// </summary>
        /// <typeparam name="TSource">The element type of the list.</typeparam>
        /// <typeparam name="TKey">The selected key type that evaluates equality.</typeparam>
        /// <param name="source">The source enumerable.</param>
        /// <param name="target">The target enumerable.</param>
        /// <param name="keySelector">The key selector.</param>
        /// <returns>True if two enumerable has same elements, false otherwise.</returns>
        public static bool Equals<TSource, TKey>(
            this IEnumerable<TSource> source,
            IEnumerable<TSource> target,
            Func<TSource, TKey> keySelector)
        {
            // Keys are compared in order with TKey's default equality, so the same elements in a
            // different order give false. The three-argument signature keeps this from binding in
            // place of object.Equals.
            var sourceProcessed = source.Select(keySelector);
            var targetProcessed = target.Select(keySelector);

            return sourceProcessed.SequenceEqual(targetProcessed);
        }

        /// <summary>
        /// Inserts an element into the collection in specified position. Adds the element to the end if the index is out of range.
        /// </summary>
        /// <typeparam name="T">The element type of the collection.</typeparam>
        /// <param name="source">The collection to be inserted.</param>
        /// <param name="index">The index position of the collection. Adds the element to the end if the index is out of range.</param>
        /// <param name="item">The item to be inserted.</param>
        public static void InsertOrAdd<T>(this IList<T> source, int index, T item)
        {
            // Index Count, or any negative index, appends instead of inserting. With Count 3,
            // index 1 inserts, while 3 or -1 appends.
            if (source.Count > index
                && index >= 0)
            {
                source.Insert(index, item);
                return;
            }

            source.Add(item);
        }

        /// <summary>
        /// Remove all null entries in the input list.
        /// </summary>
        /// <typeparam name="T">The element type of the list.</typeparam>
        /// <param name="source">The collection to be trimmed.</param>
        public static void RemoveNullEntries<T>(this IList<T> source)
        {
            // i advances only when nothing was removed, because RemoveAt shifts the next item into
            // slot i.
            var i = 0;
            while (i < source.Count)
            {
                // For non-nullable value types this test is always false, so nothing is removed.
                if (source[i] == null)
                {
                    source.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }
        }

        /// <summary>
        /// Replaces the current item in the list with the provided new item. Inserts the new item at the end if the found item doesn't exist in the list.
        /// </summary>
        /// <typeparam name="T">The element type of the collection.</typeparam>
        /// <param name="collection">The collection.</param>
        /// <param name="itemToReplace">The current item that is to be replace.</param>
        /// <param name="newItem">The new item that replaces the current one.</param>
        public static void ReplaceOrAddItem<T>(this IList<T> collection, T itemToReplace, T newItem)
        {
            // IndexOf uses the list's own equality, so only the first equal item is replaced.
            int index = collection.IndexOf(itemToReplace);

            if (index != -1)
            {
                collection[index] = newItem;
                return;
            }

            // When itemToReplace is not found, newItem is appended to the end.
            collection.Add(newItem);
        }
    }
}
