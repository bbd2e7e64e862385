namespace System.Linq
{
    using System.Collections.Generic;

    /// <summary>
    /// Extensions to Enumerable class.
    /// </summary>
    public static class EnumerableExtensions
    {
        /// <summary>
        /// Calculates the set difference between two sets using a specified key selector function.
        /// </summary>
        /// <typeparam name="TLeft">The type of the elements of first sequence.</typeparam>
        /// <typeparam name="TRight">The type of the elements of second sequence.</typeparam>
        /// <param name="left">The source sequence to be compared.</param>
        /// <param name="right">The source sequence used to compare left sequence against.</param>
        /// <param name="leftKeySelector">The function to specify what propery to compare.</param>
        /// <returns>The difference of the two input sets.</returns>
        public static IEnumerable<TLeft> Except<TLeft, TRight>(
            this IEnumerable<TLeft> left,
            IEnumerable<TRight> right,
            Func<TLeft, TRight> leftKeySelector)
        {
            // right is buffered into a HashSet at once with TRight's default equality; left is
            // filtered lazily when the result is enumerated. Duplicates in left are kept, unlike
            // Enumerable.Except.
            var index = right.ToHashSet();
            return left.Where(l => !index.Contains(leftKeySelector(l)));
        }

        /// <summary>
        /// Calculates the set intersection between two sets using a specified key selector function.
        /// </summary>
        /// <typeparam name="TLeft">The type of the elements of first sequence.</typeparam>
        /// <typeparam name="TRight">The type of the elements of second sequence.</typeparam>
        /// <param name="left">The source sequence to be compared.</param>
        /// <param name="right">The source sequence used to compare left sequence against.</param>
        /// <param name="leftKeySelector">The function to specify what propery to compare.</param>
        /// <returns>The intersection of the two input sets.</returns>
        public static IEnumerable<TLeft> Intersect<TLeft, TRight>(
            this IEnumerable<TLeft> left,
            IEnumerable<TRight> right,
            Func<TLeft, TRight> leftKeySelector)
        {
            var index = right.ToHashSet();
            // Keeps every left element whose key appears in right, preserving left's order and
            // duplicates.
            return left.Where(l => index.Contains(leftKeySelector(l)));
        }
    }
}
