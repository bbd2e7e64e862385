/*
 * Measures a reporting window as the gap between two aggregators' start times, floored at 1 ms so
 * that equal timestamps give 1 ms rather than zero.
 */
using System;
using RENVINIX.Atlas.Platform.Diagnostics.AppInsights;

namespace RENVINIX.Atlas.Platform.Diagnostics.Extensions;

internal static class MetricAggregatorExtensions
{
	public static TimeSpan ComputeAggregationPeriod(this MetricAggregator prevAggregator, MetricAggregator nextAggregator)
	{
		TimeSpan timeSpan = nextAggregator.StartTimestamp - prevAggregator.StartTimestamp;
		if (timeSpan.TotalMilliseconds < 1.0)
		{
			timeSpan = TimeSpan.FromMilliseconds(1.0);
		}
		return timeSpan;
	}
}
