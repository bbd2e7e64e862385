/*
 * Reports garbage-collection and heap figures for the running .NET process by listening to its own
 * runtime event counters. The constructor fills the list of tracked counter names and the map from
 * those names to metric definitions. It then starts a background task that opens an EventPipe
 * session on this process and processes its events, and each counter event for a tracked name
 * overwrites the stored latest value. Provide returns, in tracked-name order, the latest value of
 * every counter that has reported at least once, so it returns an empty list until the first
 * events arrive.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.Tracing;
using System.Threading.Tasks;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Diagnostics;
using RENVINIX.Atlas.Platform.Diagnostics.MetricCounters.Abstracts;
using Microsoft.Diagnostics.NETCore.Client;
using Microsoft.Diagnostics.Tracing;

namespace RENVINIX.Atlas.Platform.Diagnostics.MetricCounters.Providers;

internal class NetCorePerformanceDataProvider : IMetricProvider
{
	private readonly ILogger logger;

	private readonly Dictionary<string, IMetricCounterDefinition> metricMapper = new Dictionary<string, IMetricCounterDefinition>();

	/// <summary>
	/// Written by the event-processing task and read by Provide on other threads, hence the
	/// concurrent dictionary.
	/// </summary>
	private readonly ConcurrentDictionary<IMetricCounterDefinition, double?> metricValues = new ConcurrentDictionary<IMetricCounterDefinition, double?>();

	private readonly List<string> trackedMetricsNames = new List<string>();

	public NetCorePerformanceDataProvider(ILogger logger)
	{
		this.logger = logger;
		// Both collections must be filled before tracking starts, since HandleEvent reads them
		// from the background task.
		DefineTrackMetric();
		LoadMappings();
		StartTracking();
	}

	public IList<KeyValuePair<IMetricCounterDefinition, double?>> Provide()
	{
		List<KeyValuePair<IMetricCounterDefinition, double?>> list = new List<KeyValuePair<IMetricCounterDefinition, double?>>();
		foreach (string trackedMetricsName in trackedMetricsNames)
		{
			// Every tracked name has an entry in metricMapper, so this lookup always finds a
			// definition.
			IMetricCounterDefinition metricCounterDefinition = metricMapper[trackedMetricsName];
			if (metricValues.TryGetValue(metricCounterDefinition, out var value) && value.HasValue)
			{
				list.Add(new KeyValuePair<IMetricCounterDefinition, double?>(metricCounterDefinition, value));
			}
		}
		return list;
	}

	private void CaptureEventTask()
	{
		List<EventPipeProvider> list = new List<EventPipeProvider>
		{
			new EventPipeProvider("System.Runtime", EventLevel.Informational, 0L, new Dictionary<string, string> { { "EventCounterIntervalSec", "1" } })
		};
		using EventPipeSession eventPipeSession = new DiagnosticsClient(Environment.ProcessId).StartEventPipeSession(list, true, 256);
		EventPipeEventSource traceEventSource = new EventPipeEventSource(eventPipeSession.EventStream);
		((TraceEventParser)((TraceEventSource)traceEventSource).Dynamic).All += HandleEvent;
		try
		{
			((TraceEventDispatcher)traceEventSource).Process();
		}
		catch (Exception ex)
		{
			logger.Error("can not start handling performance event counter", ex);
		}
	}

	private void DefineTrackMetric()
	{
		trackedMetricsNames.Add("alloc-rate");
		trackedMetricsNames.Add("gen-0-gc-count");
		trackedMetricsNames.Add("gen-1-gc-count");
		trackedMetricsNames.Add("gen-2-gc-count");
		trackedMetricsNames.Add("time-in-gc");
		trackedMetricsNames.Add("gen-2-size");
		trackedMetricsNames.Add("gc-heap-size");
		trackedMetricsNames.Add("loh-size");
	}

	private void HandleEvent(TraceEvent traceEvent)
	{
		if (!traceEvent.EventName.Equals("EventCounters"))
		{
			return;
		}
		IDictionary<string, object> eventPayload = (IDictionary<string, object>)traceEvent.PayloadValue(0);
		IDictionary<string, object> payloadFields = (IDictionary<string, object>)eventPayload["Payload"];
		// A null name becomes an empty string, which matches no tracked name and is dropped.
		string counterName = payloadFields["Name"]?.ToString() ?? "";
		if (!trackedMetricsNames.Contains(counterName))
		{
			return;
		}
		// Sum counters report their Increment for the last interval and other counters their Mean;
		// for example, a Sum counter with Increment 3 stores 3.0, replacing the previous value.
		if (payloadFields["CounterType"].Equals("Sum"))
		{
			metricValues.AddOrUpdate(metricMapper[counterName], (double)payloadFields["Increment"], (IMetricCounterDefinition k, double? v) => (double)payloadFields["Increment"]);
		}
		else
		{
			metricValues.AddOrUpdate(metricMapper[counterName], (double)payloadFields["Mean"], (IMetricCounterDefinition k, double? v) => (double)payloadFields["Mean"]);
		}
	}

	private void LoadMappings()
	{
		metricMapper.Add("alloc-rate", MetricCounterDefinitions.GcAllocatedBytesSec);
		metricMapper.Add("gen-0-gc-count", MetricCounterDefinitions.GcGen0Collections);
		metricMapper.Add("gen-1-gc-count", MetricCounterDefinitions.GcGen1Collections);
		metricMapper.Add("gen-2-gc-count", MetricCounterDefinitions.GcGen2Collections);
		metricMapper.Add("time-in-gc", MetricCounterDefinitions.GcPercentTimeInGarbageCollection);
		metricMapper.Add("gen-2-size", MetricCounterDefinitions.MemoryGen2HeapSize);
		metricMapper.Add("gc-heap-size", MetricCounterDefinitions.MemoryBytesInAllHeaps);
		metricMapper.Add("loh-size", MetricCounterDefinitions.MemoryLargeObjectHeapSize);
	}

	private void StartTracking()
	{
		Task.Run(CaptureEventTask);
	}
}
