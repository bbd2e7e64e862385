/*
 * Tests markers against time ranges with inclusive bounds and reads a named property from a
 * marker.
 */
using System.Linq;
using RENVINIX.Atlas.Api.Data;
using RENVINIX.Atlas.Api.Extensions;

namespace RENVINIX.Atlas.Platform.Extensions
{
    internal static class MarkerExtensions
    {
        public static bool IsContainedInRange(this IMarker marker, long start, long end)
        {
            // Range markers must lie wholly inside the range; other markers only need their start
            // inside. A null timestamp makes the lifted comparisons false.
            return marker.IsOfRangeType() ? marker.StartTimestamp >= start && marker.EndTimestamp <= end : marker.StartTimestamp >= start && marker.StartTimestamp <= end;
        }

        public static bool OverlapsWithSessionStart(this IMarker marker, long sessionStart, long sessionEnd)
        {
            if (!marker.IsOfRangeType())
            {
                return false;
            }

            // True only for a range marker that starts before the session, ends after its start
            // and no later than its end; a marker spanning the whole session matches neither this
            // nor OverlapsWithSessionEnd.
            return marker.StartTimestamp.Value < sessionStart && marker.EndTimestamp.Value > sessionStart && marker.EndTimestamp.Value <= sessionEnd;
        }

        public static bool OverlapsWithSessionEnd(this IMarker marker, long sessionStart, long sessionEnd)
        {
            if (!marker.IsOfRangeType())
            {
                return false;
            }

            return marker.StartTimestamp.Value < sessionEnd && marker.StartTimestamp.Value >= sessionStart && marker.EndTimestamp.Value > sessionEnd;
        }

        public static string GetPropertyValue(this IMarker marker, string propertyName)
        {
            // SingleOrDefault throws if two properties share the name; when none matches the
            // result is null.
            var result = marker.Properties.SingleOrDefault(p => p.Name == propertyName);
            return result?.Value;
        }
    }
}
