using System;
using System.Collections.Generic;
using System.Linq;
using RENVINIX.Atlas.Api.Core.Data;

namespace RENVINIX.Atlas.Api.Core.Extensions
{
    public static class TimeRangeExtensions
    {
        public static bool IsGreaterThan(this TimeRange timeRange, long time)
        {
            // Strictly greater: a range whose Length equals time returns false.
            return timeRange.Length > time;
        }

        public static bool IsValid(this TimeRange timeRange)
        {
            // A range of zero or negative length is invalid even when both ends are non-negative.
            return timeRange.Start >= 0 && timeRange.End >= 0 && timeRange.Length > 0;
        }

        /// <summary>
        /// Merges time ranges with overlapping start/end values together. 
        /// If there are no overlaps in the given set, it will return the original time ranges ordered by start
        /// </summary>
        /// <param name="timeRanges">Collection of time ranges </param>
        /// <returns>Time ranges that overlaps each other are merged as a single time range</returns>
        public static IList<TimeRange> MergeOverLaps(this IEnumerable<TimeRange> timeRanges)
        {
            // Sorted by Start first, so ranges with no overlap come back in start order.
            var timeRangeList = timeRanges.OrderBy(x => x.Start).ToList();
            // Merged-away slots are overwritten with this (0, 0) marker, which is then skipped and
            // removed. An input range equal to (0, 0) is treated the same way and dropped.
            var defaultTimeRange = new TimeRange(0, 0);
            bool overlap = false;

            do
            {
                overlap = false;
                var upperCount = timeRangeList.Count;

                //Go from last to first
                while (--upperCount >= 0)
                {
                    var timeRange = timeRangeList[upperCount];

                    // skip when we find the initial default time range containing Start & End as 0 
                    if (timeRange.Equals(defaultTimeRange))
                    {
                        continue;
                    }

                    var lowerCount = upperCount;

                    while (--lowerCount >= 0)
                    {
                        var toMatchTimeRange = timeRangeList[lowerCount];

                        // skip when we find the initial default time range containing Start & End as 0 
                        if (toMatchTimeRange.Equals(defaultTimeRange))
                        {
                            continue;
                        }

                        // Merges when the ranges intersect with ends counted inclusively, or when
                        // one ends exactly one before the other starts. For example (1, 5) and (6,
                        // 9) merge to (1, 9), while (1, 5) and (7, 9) stay apart.
                        if (!(timeRange.Start <= toMatchTimeRange.End && toMatchTimeRange.Start <= timeRange.End) && timeRange.End + 1 != toMatchTimeRange.Start && toMatchTimeRange.End + 1 != timeRange.Start)
                        {
                            continue;
                        }

                        overlap = true;
                        timeRange = new TimeRange(
                            Math.Min(timeRange.Start, toMatchTimeRange.Start),
                            Math.Max(timeRange.End, toMatchTimeRange.End));

                        // The grown range is written back, so later lower items are compared
                        // against the merged span.
                        timeRangeList[upperCount] = timeRange;

                        timeRangeList[lowerCount] = defaultTimeRange;
                    }
                }

            } while (overlap);  //Indicates an overlapping, after merge, we should check against other array elements again

            return timeRangeList
                .Where(x => !x.Equals(defaultTimeRange))        // remove all the default time ranges created after merging      
                .ToList();
        }
    }
}
