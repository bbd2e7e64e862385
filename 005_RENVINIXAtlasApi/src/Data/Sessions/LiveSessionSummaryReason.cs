/*
 * Lists the reasons a live session summary can change.
 */
namespace RENVINIX.Atlas.Api.Data.Sessions
{
    public enum LiveSessionSummaryReason
    {
        Created,
        ConfigurationProcessed,
        LapCompleted,
        LapStarted,
        StartTimeChanged,
        TelemetryStarted,
        // Names other versions use.
        ConfigurationUpdated = 6,
        Initialised = 7,
        SessionEnded = 8,
        SessionOpened = 9,
        TelemetryUpdated = 10
    }
}
