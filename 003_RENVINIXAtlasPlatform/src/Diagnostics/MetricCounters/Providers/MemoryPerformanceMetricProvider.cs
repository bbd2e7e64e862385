/*
 * Supplies system-wide memory readings by pairing two counters in the "Memory" category with their
 * metric definitions. These are the available bytes and the pages-input-per-second counters. The
 * inherited machinery of NonAppRelatedPerformanceMetricProvider turns the pairs into readings.
 */
using System.Collections.Generic;
using System.Diagnostics;
using RENVINIX.Atlas.Api.Diagnostics;
using RENVINIX.Atlas.Platform.Diagnostics.MetricCounters.Abstracts;

namespace RENVINIX.Atlas.Platform.Diagnostics.MetricCounters.Providers
{
    public class MemoryPerformanceMetricProvider : NonAppRelatedPerformanceMetricProvider
    {
        protected override List<KeyValuePair<PerformanceCounter, IMetricCounterDefinition>> GetPerformanceCounters()
        {
            // A fresh list is built on each call. Each entry maps a created counter to the
            // definition its reading is reported under.
            List<KeyValuePair<PerformanceCounter, IMetricCounterDefinition>> performanceCounters
                = [new(GetCounterInstance("Memory", "Available Bytes"), MetricCounterDefinitions.MemoryAvailableBytes),
                   new(GetCounterInstance("Memory", "Pages Input/sec"), MetricCounterDefinitions.MemoryPagesInputPerSecond)];
            return performanceCounters;
        }
    }
}
