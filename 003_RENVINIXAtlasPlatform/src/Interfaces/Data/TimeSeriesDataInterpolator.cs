using System;
using RENVINIX.Atlas.Api;

namespace RENVINIX.Atlas.Platform.Interfaces.Data
{
    /// <summary>
    /// Both lookups binary search, so timestamps must be ascending within length. Reverse lookup
    /// also needs values ascending within length.
    /// </summary>
    public static class TimeSeriesDataInterpolator
    {
        /// <summary>
        /// Using the specified timestamp and value data, interpolates the value at the requested timestamp
        /// </summary>
        /// <param name="timestamps">Timestamp array</param>
        /// <param name="values">Value array</param>
        /// <param name="length">Array length</param>
        /// <param name="requiredTimestamp">Timestamp to return value for</param>
        /// <returns>Interpolated value</returns>
        public static double InterpolateTimestampToValue(long[] timestamps, double[] values, int length,
            long requiredTimestamp)
        {
            #region Preconditions

            // Empty input returns 0 rather than throwing. Arrays shorter than length throw
            // instead.
            if (length == 0 || timestamps.Length == 0 || values.Length == 0)
            {
                return 0;
            }

            if (timestamps.Length < length || values.Length < length)
            {
                throw new InvalidOperationException(
                    "Timestamp and value arrays must be at least as large as the specified data size");
            }

            #endregion

            // On an exact hit the stored value is returned. With duplicate timestamps, any
            // matching index may be chosen.
            var searchIndex = Array.BinarySearch(timestamps, 0, length, requiredTimestamp);

            if (searchIndex >= 0)
            {
                return values[searchIndex];
            }

            var nextLargerKeyIndex = ~searchIndex;
            // Outside the sampled range the result is clamped to the first or last value, never
            // extrapolated.
            if (nextLargerKeyIndex == 0 || nextLargerKeyIndex == length)
            {
                return nextLargerKeyIndex == 0 ? values[nextLargerKeyIndex] : values[nextLargerKeyIndex - 1];
            }

            var leftValue = values[nextLargerKeyIndex - 1];
            var rightValue = values[nextLargerKeyIndex];
            var leftKey = timestamps[nextLargerKeyIndex - 1];
            var rightKey = timestamps[nextLargerKeyIndex];
            // Example: samples (100, 10) and (200, 30) at timestamp 150 give ratio 0.5 and value
            // 20.
            var ratio = (double)(requiredTimestamp - leftKey) / (rightKey - leftKey);
            return ExtendedMath.Lerp(leftValue, rightValue, ratio);
        }

        /// <summary>
        /// Using the specified timestamp and value data, interpolates the timestamp at the requested value
        /// </summary>
        /// <param name="timestamps">Timestamp array</param>
        /// <param name="values">Value array</param>
        /// <param name="length">Array length</param>
        /// <param name="requiredValue">Value to return timestamp for</param>
        /// <returns>Interpolated timestamp</returns>
        public static long InterpolateValueToTimestamp(long[] timestamps, double[] values, int length,
            double requiredValue)
        {
            #region Preconditions

            if (length == 0 || timestamps.Length == 0 || values.Length == 0)
            {
                return 0;
            }

            if (timestamps.Length < length || values.Length < length)
            {
                throw new InvalidOperationException(
                    "Timestamp and value arrays must be at least as large as the specified data size");
            }

            #endregion

            // Optimization to just return first timestamp when the search value is same as the first value
            if (ExtendedMath.Is(requiredValue, values[0]))
            {
                return timestamps[0];
            }

            var searchValue = requiredValue;

            // Repeated values, such as a flat stretch, let the search land on any matching index.
            // Only an exact first value is pinned to the first timestamp by the check above.
            var searchIndex = Array.BinarySearch(values, 0, length, searchValue);

            if (searchIndex >= 0)
            {
                return timestamps[searchIndex];
            }

            var nextLargerKeyIndex = ~searchIndex;
            if (nextLargerKeyIndex == 0 || nextLargerKeyIndex == length)
            {
                return nextLargerKeyIndex == 0 ? timestamps[nextLargerKeyIndex] : timestamps[nextLargerKeyIndex - 1];
            }

            var leftValue = values[nextLargerKeyIndex - 1];
            var rightValue = values[nextLargerKeyIndex];
            var leftKey = timestamps[nextLargerKeyIndex - 1];
            var rightKey = timestamps[nextLargerKeyIndex];
            var ratio = (requiredValue - leftValue) / (rightValue - leftValue);

            // Adding 0.5 before the cast rounds non-negative results to the nearest tick. Example:
            // 150.6 becomes 151.
            return (long)(ExtendedMath.Lerp(leftKey, rightKey, ratio) + 0.5);
        }
    }
}
