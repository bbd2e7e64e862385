namespace RENVINIX.Atlas.Api.Data.Sessions
{
    /// <summary>
    /// Tells why a live session summary was raised, so listeners can react only to the causes they
    /// care about.
    /// </summary>
    public enum LiveSessionSummaryReason
    {
        Created,
        ConfigurationProcessed,
        LapCompleted,
        LapStarted,
        StartTimeChanged,
        TelemetryStarted
    }
}
