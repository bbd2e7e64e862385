/*
 * Reads a fixed set of Windows performance counters on demand. The first Provide call asks the
 * subclass for its counter/definition pairs and caches them. Every call then samples each non-null
 * counter and pairs its value, or null if sampling failed, with its definition. The lock keeps
 * concurrent calls from building the list twice or sampling the counters at the same time.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using RENVINIX.Atlas.Api.Diagnostics;

namespace RENVINIX.Atlas.Platform.Diagnostics.MetricCounters.Abstracts;

public abstract class PerformanceMetricProvider : IMetricProvider
{
	private readonly object gate = new object();

	private IReadOnlyList<KeyValuePair<PerformanceCounter, IMetricCounterDefinition>> counterDefinitions;

	public IList<KeyValuePair<IMetricCounterDefinition, double?>> Provide()
	{
		lock (gate)
		{
			if (counterDefinitions == null)
			{
				counterDefinitions = GetPerformanceCounters();
			}
			List<KeyValuePair<IMetricCounterDefinition, double?>> list = new List<KeyValuePair<IMetricCounterDefinition, double?>>();
			foreach (KeyValuePair<PerformanceCounter, IMetricCounterDefinition> counterDefinition in counterDefinitions)
			{
				if (counterDefinition.Key != null)
				{
					list.Add(new KeyValuePair<IMetricCounterDefinition, double?>(counterDefinition.Value, GetCounterValue(counterDefinition.Key)));
				}
			}
			return list;
		}
	}

	protected abstract PerformanceCounter GetCounterInstance(string category, string counter);

	protected abstract IReadOnlyList<KeyValuePair<PerformanceCounter, IMetricCounterDefinition>> GetPerformanceCounters();

	private static double? GetCounterValue(PerformanceCounter counterInUse)
	{
		if (counterInUse == null)
		{
			return null;
		}
		try
		{
			// For rate counters NextValue computes the change since the previous read, so the
			// first sample is typically 0.
			return counterInUse.NextValue();
		}
		catch (Exception)
		{
			counterInUse.Close();
			counterInUse.Dispose();
		}
		return null;
	}
}
