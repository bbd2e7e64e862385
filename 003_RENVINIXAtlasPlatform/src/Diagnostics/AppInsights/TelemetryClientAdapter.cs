/*
 * Thin pass-through to one Application Insights TelemetryClient built from the supplied
 * configuration; every member forwards to it, and Context exposes the client's context object.
 */
using System;
using System.Collections.Generic;
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.ApplicationInsights.Extensibility;

namespace RENVINIX.Atlas.Platform.Diagnostics.AppInsights;

public class TelemetryClientAdapter : ITelemetryClientAdapter
{
	private readonly TelemetryClient telemetryClient;

	/// <summary>
	/// This is the client's own context, so values set on it apply to the telemetry this client
	/// sends.
	/// </summary>
	public TelemetryContext Context => telemetryClient.Context;

	public TelemetryClientAdapter(TelemetryConfiguration config)
	{
		telemetryClient = new TelemetryClient(config);
	}

	public void Flush()
	{
		telemetryClient.Flush();
	}

	public void Track(MetricTelemetry metricTelemetry)
	{
		telemetryClient.Track(metricTelemetry);
	}

	public void TrackEvent(EventTelemetry eventTelemetry)
	{
		telemetryClient.TrackEvent(eventTelemetry);
	}

	public void TrackException(Exception exception, Dictionary<string, string> properties)
	{
		telemetryClient?.TrackException(exception, properties);
	}

	public void TrackException(ExceptionTelemetry exceptionTelemetry)
	{
		telemetryClient.TrackException(exceptionTelemetry);
	}
}
