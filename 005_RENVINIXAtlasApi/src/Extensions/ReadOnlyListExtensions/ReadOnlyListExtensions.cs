/*
 * Gives IReadOnlyList a FirstOrDefault that checks Count and reads index 0 instead of enumerating.
 */
using System.Collections.Generic;

namespace RENVINIX.Atlas.Api.Extensions.ReadOnlyListExtensions
{
    public static class ReadOnlyListExtensions
    {
        public static TSource FirstOrDefault<TSource>(this IReadOnlyList<TSource> source)
        {
            // An empty list yields default(TSource), such as null for reference types or 0 for
            // int. A null source throws.
            return source.Any() ? source.First() : default(TSource);
        }

        internal static bool Any<TSource>(this IReadOnlyList<TSource> source)
        {
            return source.Count > 0;
        }

        internal static TSource First<TSource>(this IReadOnlyList<TSource> source)
        {
            return source[0];
        }
    }
}
