using System.Linq;
using RENVINIX.Atlas.Api.Data;

namespace RENVINIX.Atlas.Api.Extensions;

public static class MarkerExtensions
{
    private const string IsFastestLapText = "isFastestLap";

    /// <summary>
    /// Only the presence of a property with this name matters, not its value.
    /// </summary>
    public static bool IsFastestLap(this IMarker marker)
    {
        if (marker is null)
        {
            return false;
        }
        
        return marker.Properties.Any(s => s.Name == IsFastestLapText);
    }

    public static bool IsOfRangeType(this IMarker marker)
    {
        return marker.EndTimestamp is not null;
    }

    /// <summary>
    /// Whether the marker is a valid marker, that is it has a start timestamp, and if of the range type,
    /// it has an end timestamp that is not before the start timestamp.
    /// </summary>
    public static bool IsValid(this IMarker marker)
    {
        // && binds tighter than ||. The marker is invalid with no start, or with an end earlier
        // than the start. An end equal to the start is valid.
        if (marker.StartTimestamp is null || marker.EndTimestamp is not null && marker.EndTimestamp.Value < marker.StartTimestamp.Value)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Attempts to get marker duration. If marker is not a valid range type, then this will
    /// return false and output variable duration will be -1.
    /// </summary>
    public static bool TryGetDuration(this IMarker marker, out long duration)
    {
        // assume initial value
        duration = -1;

        if (marker is null)
        {
            return false;
        }

        // check valid type
        if (!marker.IsOfRangeType())
        {
            return false;
        }

        if (!marker.IsValid())
        {
            return false;
        }

        // Both values are non-null here because of the checks above. A start of 2000 and an end of
        // 5000 give 3000.
        duration = marker.EndTimestamp!.Value - marker.StartTimestamp!.Value;
        return true;
    }
}
