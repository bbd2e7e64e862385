/*
 * Creates a metric telemetry item from a name, the previous aggregator and an aggregation period.
 */
using Microsoft.ApplicationInsights.DataContracts;

namespace RENVINIX.Atlas.Platform.Diagnostics.AppInsights;

internal interface IMetricTelemetryFactory
{
    MetricTelemetry Create(string name, MetricAggregator prevAggregator, TimeSpan aggregationPeriod);
}
