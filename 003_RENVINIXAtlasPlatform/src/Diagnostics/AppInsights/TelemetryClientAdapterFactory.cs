/*
 * Builds a new TelemetryClientAdapter around the given telemetry configuration on each call to
 * Create.
 */
using Microsoft.ApplicationInsights.Extensibility;

namespace RENVINIX.Atlas.Platform.Diagnostics.AppInsights
{
	public class TelemetryClientAdapterFactory : ITelemetryClientAdapterFactory
	{
		public ITelemetryClientAdapter Create(TelemetryConfiguration config) => new TelemetryClientAdapter(config);
	}
}
