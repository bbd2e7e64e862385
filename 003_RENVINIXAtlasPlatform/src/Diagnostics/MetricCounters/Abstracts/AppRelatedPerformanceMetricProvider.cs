/*
 * Builds performance counters bound to this process by using the current process name as the
 * counter instance; a counter that cannot be created comes back as null, which the base class
 * skips.
 */
using System;
using System.Diagnostics;

namespace RENVINIX.Atlas.Platform.Diagnostics.MetricCounters.Abstracts;

public abstract class AppRelatedPerformanceMetricProvider : PerformanceMetricProvider
{
	private readonly string atlasProcess = Process.GetCurrentProcess().ProcessName;

	protected override PerformanceCounter GetCounterInstance(string category, string counter)
	{
		try
		{
			return new PerformanceCounter(category, counter, atlasProcess);
		}
		catch (Exception)
		{
			return null;
		}
	}
}
