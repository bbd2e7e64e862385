using System.Collections.Generic;

namespace RENVINIX.Atlas.Api
{
    /// <summary>
    /// Names of the session details that sessions are recorded with.
    /// </summary>
    public static class WellKnownSessionDetailNames
    {
        public static IReadOnlyList<string> FixedSessionDetailNames { get; } = new[]
        {
            "Car",
            "Car Description",
            "Chassis number",
            "Circuit",
            "Date of recording",
            "Driver",
            "ECU Serial No.",
            "ECU Version",
            "Engine Description",
            "Extra notes",
            "Note 1",
            "Note 2",
            "Pit Lane Trigger",
            "Session Description",
            "Session Name",
            "Session Number",
            "Weather",
        };
    }
}
