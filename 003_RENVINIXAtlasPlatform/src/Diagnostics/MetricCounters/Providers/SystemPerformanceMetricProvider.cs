/*
 * Samples one machine-wide counter, the System category's Processor Queue Length, as the
 * processor-queue metric.
 */
using System.Collections.Generic;
using System.Diagnostics;
using RENVINIX.Atlas.Api.Diagnostics;
using RENVINIX.Atlas.Platform.Diagnostics.MetricCounters.Abstracts;

namespace RENVINIX.Atlas.Platform.Diagnostics.MetricCounters.Providers;

public class SystemPerformanceMetricProvider : NonAppRelatedPerformanceMetricProvider
{
	/// <summary>
	/// Built once on the first Provide; if creation fails, the single entry has a null counter and
	/// Provide returns an empty list.
	/// </summary>
	protected override List<KeyValuePair<PerformanceCounter, IMetricCounterDefinition>> GetPerformanceCounters()
	{
		return new List<KeyValuePair<PerformanceCounter, IMetricCounterDefinition>>
		{
			new KeyValuePair<PerformanceCounter, IMetricCounterDefinition>(GetCounterInstance("System", "Processor Queue Length"), MetricCounterDefinitions.ProcessorQueueLength)
		};
	}
}
