using Microsoft.ApplicationInsights.DataContracts;

namespace RENVINIX.Atlas.Platform.Diagnostics.AppInsights;

// Wrapper/adapter for AI's telemetry client mean to simplify things and hide implementation details from rest of the modules
public interface ITelemetryClient
{
    bool IsEnabled { get; }
    /// <summary>
    /// Returns the custom-metric form described on ITelemetryMetric, identified by
    /// metricIdentifier.
    /// </summary>
    ITelemetryMetric CreateMetric(string metricIdentifier);
    void SetClientCredentials(string licence);
    void TrackEvent(EventTelemetry eventTelemetry);
    void Flush();
    /// <summary>
    /// Unhandled exceptions carry a category string alongside the exception itself.
    /// </summary>
    void TrackUnhandledException(Exception ex, string category);
}
