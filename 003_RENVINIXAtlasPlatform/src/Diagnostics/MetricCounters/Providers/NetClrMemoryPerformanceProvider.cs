/*
 * Supplies garbage-collector and managed-heap readings by pairing nine counters in the ".NET CLR
 * Memory" category with their metric definitions. The counters cover allocation rate, collections
 * per generation, induced collections, percent time in GC, and heap sizes. It derives from
 * AppRelatedPerformanceMetricProvider, unlike the memory provider, and returns its pairs as a
 * read-only list.
 */
using System.Collections.Generic;
using System.Diagnostics;
using RENVINIX.Atlas.Api.Diagnostics;
using RENVINIX.Atlas.Platform.Diagnostics.MetricCounters.Abstracts;

namespace RENVINIX.Atlas.Platform.Diagnostics.MetricCounters.Providers
{
    internal class NetClrMemoryPerformanceProvider : AppRelatedPerformanceMetricProvider
    {
        protected override IReadOnlyList<KeyValuePair<PerformanceCounter, IMetricCounterDefinition>> GetPerformanceCounters()
        {
            // The counter name is the key and the definition is the value. Adding a counter means
            // adding one pair with both the category/counter names and a matching
            // MetricCounterDefinitions entry.
            List<KeyValuePair<PerformanceCounter, IMetricCounterDefinition>> performanceCounters
                = [new(GetCounterInstance(".NET CLR Memory", "Allocated Bytes/sec"), MetricCounterDefinitions.GcAllocatedBytesSec),
                   new(GetCounterInstance(".NET CLR Memory", "# Gen 0 Collections"), MetricCounterDefinitions.GcGen0Collections),
                   new(GetCounterInstance(".NET CLR Memory", "# Gen 1 Collections"), MetricCounterDefinitions.GcGen1Collections),
                   new(GetCounterInstance(".NET CLR Memory", "# Gen 2 Collections"), MetricCounterDefinitions.GcGen2Collections),
                   new(GetCounterInstance(".NET CLR Memory", "# Induced GC"), MetricCounterDefinitions.GcInducedCollections),
                   new(GetCounterInstance(".NET CLR Memory", "% Time in GC"), MetricCounterDefinitions.GcPercentTimeInGarbageCollection),
                   new(GetCounterInstance(".NET CLR Memory", "Gen 2 heap size"), MetricCounterDefinitions.MemoryGen2HeapSize),
                   new(GetCounterInstance(".NET CLR Memory", "# Bytes in all Heaps"), MetricCounterDefinitions.MemoryBytesInAllHeaps),
                   new(GetCounterInstance(".NET CLR Memory", "Large Object Heap size"), MetricCounterDefinitions.MemoryLargeObjectHeapSize)];
            // The list is returned through IReadOnlyList, so callers cannot add or remove pairs.
            return performanceCounters;
        }
    }
}
