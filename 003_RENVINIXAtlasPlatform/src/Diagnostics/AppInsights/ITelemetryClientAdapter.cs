/*
 * Wraps an Application Insights client surface: its telemetry context, tracking of exceptions,
 * events and metrics, and flushing.
 */
using Microsoft.ApplicationInsights.DataContracts;

namespace RENVINIX.Atlas.Platform.Diagnostics.AppInsights;

public interface ITelemetryClientAdapter
{
    TelemetryContext Context { get; }
    void TrackException(Exception exception, Dictionary<string, string> properties);
    void TrackException(ExceptionTelemetry exceptionTelemetry);
    void TrackEvent(EventTelemetry eventTelemetry);
    void Track(MetricTelemetry metricTelemetry);
    void Flush();
}
