using System.Collections.Generic;

namespace RENVINIX.Atlas.Api.Filter;

/// <summary>
/// Display names of the session summary fields that filter groups are named after. Other names
/// (session properties such as "Driver") are shown as they are.
/// </summary>
public static class WellKnownSessionPropertyDisplayNames
{
    private static readonly Dictionary<string, string> DisplayNames = new()
    {
        { "EndTime", "End Time" },
        { "FastestLap", "Fastest Lap" },
        { "SessionType", "Session Type" },
        { "StartTime", "Start Time" },
        { "TimeOfRecording", "Time of Recording" },
        { "VersionString", "Version" },
    };

    public static string GetDisplayName(string name)
    {
        return name is not null && DisplayNames.TryGetValue(name, out var displayName) ? displayName : name;
    }
}
