/*
 * Builds machine-wide performance counters with no instance name, returning null when creation
 * fails so that the base class skips that counter.
 */
using System;
using System.Diagnostics;

namespace RENVINIX.Atlas.Platform.Diagnostics.MetricCounters.Abstracts;

public abstract class NonAppRelatedPerformanceMetricProvider : PerformanceMetricProvider
{
	protected override PerformanceCounter GetCounterInstance(string category, string counter)
	{
		try
		{
			return new PerformanceCounter(category, counter);
		}
		catch (Exception)
		{
			return null;
		}
	}
}
