/*
 * Reports whether any closed intervals overlap, by sorting them by start time and comparing each
 * with the one before it.
 */
using System.Collections.Generic;
using System.Linq;
using RENVINIX.Atlas.Api.Data;

namespace RENVINIX.Atlas.Api.Extensions;

public static class IntervalExtensions
{
    public static bool ContainIntersections(this IEnumerable<IClosedInterval> intervals)
    {
        IClosedInterval? previous = null;
        foreach (IClosedInterval interval in intervals.OrderBy(i => i.StartTime))
        {
            // The test is strictly greater, so an interval ending exactly where the next starts
            // does not count as an overlap.
            if (previous is not null && previous.EndTime > interval.StartTime)
            {
                return true;
            }

            previous = interval;
        }

        return false;
    }
}
