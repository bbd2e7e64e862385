/*
 * Turns a finished aggregator into one MetricTelemetry item carrying count, sum, min, max and
 * standard deviation. The window length is added in invariant "c" form, so 60.2 s becomes
 * "00:01:00.2000000". Every extra property is then copied, so an extra property named
 * AggregationPeriod overwrites that entry.
 */
using System;
using System.Collections.Generic;
using Microsoft.ApplicationInsights.DataContracts;

namespace RENVINIX.Atlas.Platform.Diagnostics.AppInsights;

internal class MetricTelemetryFactory : IMetricTelemetryFactory
{
	public MetricTelemetry Create(string name, MetricAggregator prevAggregator, TimeSpan aggregationPeriod)
	{
		MetricTelemetry metricTelemetry = new MetricTelemetry(name, prevAggregator.Count, prevAggregator.Sum, prevAggregator.Min, prevAggregator.Max, prevAggregator.StandardDeviation);
		metricTelemetry.Properties["AggregationPeriod"] = aggregationPeriod.ToString("c");
		foreach (KeyValuePair<string, string> item in prevAggregator.AdditionalInformation)
		{
			metricTelemetry.Properties[item.Key] = item.Value;
		}
		return metricTelemetry;
	}
}
