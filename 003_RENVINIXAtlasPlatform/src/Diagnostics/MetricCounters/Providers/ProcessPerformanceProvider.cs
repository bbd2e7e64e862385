/*
 * Samples twelve counters from the Windows "Process" category for the current process, each paired
 * with its metric definition. They cover private bytes, working set (total and private), I/O data,
 * read and write rates in bytes and operations, processor and user time percentages, and thread
 * count.
 */
using System.Collections.Generic;
using System.Diagnostics;
using RENVINIX.Atlas.Api.Diagnostics;
using RENVINIX.Atlas.Platform.Diagnostics.MetricCounters.Abstracts;

namespace RENVINIX.Atlas.Platform.Diagnostics.MetricCounters.Providers;

internal class ProcessPerformanceProvider : AppRelatedPerformanceMetricProvider
{
	/// <summary>
	/// Called once by the base class on the first Provide; the counters created here are reused for
	/// every later sample.
	/// </summary>
	protected override IReadOnlyList<KeyValuePair<PerformanceCounter, IMetricCounterDefinition>> GetPerformanceCounters()
	{
		// Counters that fail to be created enter the list as null keys and are left out of every
		// result, so the list always has twelve entries but may yield fewer values. A process's %
		// Processor Time is summed over all cores, so it can exceed 100 on multi-core machines.
		return new List<KeyValuePair<PerformanceCounter, IMetricCounterDefinition>>
		{
			new KeyValuePair<PerformanceCounter, IMetricCounterDefinition>(GetCounterInstance("Process", "Private Bytes"), MetricCounterDefinitions.MemoryPrivateBytes),
			new KeyValuePair<PerformanceCounter, IMetricCounterDefinition>(GetCounterInstance("Process", "Working Set"), MetricCounterDefinitions.MemoryWorkingSet),
			new KeyValuePair<PerformanceCounter, IMetricCounterDefinition>(GetCounterInstance("Process", "Working Set - Private"), MetricCounterDefinitions.MemoryWorkingSetPrivate),
			new KeyValuePair<PerformanceCounter, IMetricCounterDefinition>(GetCounterInstance("Process", "IO Data Bytes/sec"), MetricCounterDefinitions.ProcessIODataBytesPerSec),
			new KeyValuePair<PerformanceCounter, IMetricCounterDefinition>(GetCounterInstance("Process", "IO Data Operations/sec"), MetricCounterDefinitions.ProcessIODataOperationsPerSec),
			new KeyValuePair<PerformanceCounter, IMetricCounterDefinition>(GetCounterInstance("Process", "IO Read Bytes/sec"), MetricCounterDefinitions.ProcessIOReadBytesPerSec),
			new KeyValuePair<PerformanceCounter, IMetricCounterDefinition>(GetCounterInstance("Process", "IO Read Operations/sec"), MetricCounterDefinitions.ProcessIOReadOperationsPerSec),
			new KeyValuePair<PerformanceCounter, IMetricCounterDefinition>(GetCounterInstance("Process", "IO Write Bytes/sec"), MetricCounterDefinitions.ProcessIOWriteBytesPerSec),
			new KeyValuePair<PerformanceCounter, IMetricCounterDefinition>(GetCounterInstance("Process", "IO Write Operations/sec"), MetricCounterDefinitions.ProcessIOWriteOperationsPerSec),
			new KeyValuePair<PerformanceCounter, IMetricCounterDefinition>(GetCounterInstance("Process", "% Processor Time"), MetricCounterDefinitions.ProcessPercentProcessorTime),
			new KeyValuePair<PerformanceCounter, IMetricCounterDefinition>(GetCounterInstance("Process", "% User Time"), MetricCounterDefinitions.ProcessorPercentUserTime),
			new KeyValuePair<PerformanceCounter, IMetricCounterDefinition>(GetCounterInstance("Process", "Thread Count"), MetricCounterDefinitions.ProcessorThreadCount)
		};
	}
}
