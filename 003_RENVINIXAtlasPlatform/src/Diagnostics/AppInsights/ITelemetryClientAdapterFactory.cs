/*
 * Creates a telemetry client adapter from an Application Insights configuration.
 */
using Microsoft.ApplicationInsights.Extensibility;

namespace RENVINIX.Atlas.Platform.Diagnostics.AppInsights;

public interface ITelemetryClientAdapterFactory
{
    ITelemetryClientAdapter Create(TelemetryConfiguration config);
}
