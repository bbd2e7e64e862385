namespace RENVINIX.Atlas.Platform.Diagnostics
{
    using System.Diagnostics.CodeAnalysis;

    using RENVINIX.Atlas.Api.Diagnostics;

    /// <summary>
    /// Common definitions for performance counters.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal static class MetricCounterDefinitions
    {
        /// <summary>
        /// Gets the # outstanding data requests.
        /// </summary>
        public static IMetricCounterDefinition ActiveDataRequestCount => new MetricCounterDefinition("ATLAS_DataAccess", "ActiveDataRequestCount", "The # outstanding data requests.", false, "#");

        /// <summary>
        /// Gets the # requests in the backfill queue.
        /// </summary>
        public static IMetricCounterDefinition BackfillQueueCount => new MetricCounterDefinition("ATLAS_DataAccess", "BackfillQueueCount", "The # requests in the backfill queue.", false, "#");

        /// <summary>
        /// Gets the counter to track the total frames used on chart displays.
        /// </summary>
        public static IMetricCounterDefinition ChartFramesTotalRendered => new MetricCounterDefinition("ATLAS_Rendering", "ChartFramesTotalRendered", "The total frames rendered for chart displays.", false, "#");

        /// <summary>
        /// Gets the counter to track the total time rendering chart displays.
        /// </summary>
        public static IMetricCounterDefinition ChartFramesTotalTimeRendering => new MetricCounterDefinition("ATLAS_Rendering", "ChartFramesTimeRendering", "The time spent rendering chart displays.", false, "ms");

        /// <summary>
        /// Gets the counter to track the number of items in the cache
        /// </summary>
        public static IMetricCounterDefinition DataCacheItemCount => new MetricCounterDefinition("ATLAS_DataAccess", "DataCacheItemCount", "Number of items in cache", false, "#");

        /// <summary>
        /// Gets the counter to track the size of the data cache
        /// </summary>
        public static IMetricCounterDefinition DataCacheSize => new MetricCounterDefinition("ATLAS_DataAccess", "DataCacheSize", "Size of the data cache", false, "bytes");

        /// <summary>
        /// Gets the counter to track the number of items in data result LOH cache
        /// </summary>
        public static IMetricCounterDefinition DataResultLohCacheItemCount => new MetricCounterDefinition("ATLAS_DataAccess", "DataResultLohCacheItemCount", "Number of items in the LOH data result cache", false, "#");

        /// <summary>
        /// Gets the counter to track the number of items in data result cache
        /// </summary>
        public static IMetricCounterDefinition DataResultCacheItemCount => new MetricCounterDefinition("ATLAS_DataAccess", "DataResultCacheItemCount", "Number of items in data result cache", false, "#");

        /// <summary>
        /// Gets the counter to track the priority changes of dispatcher.
        /// </summary>
        public static IMetricCounterDefinition DispatcherPriorityChangeCount => new MetricCounterDefinition("ATLAS_Rendering", "DispatcherPriorityChangeCount", "The priority changes of dispatcher", false, "#");

        /// <summary>
        /// Gets the counter to track the number of dispatcher priority change events.
        /// </summary>
        public static IMetricCounterDefinition DispatcherPriorityChangedCount => new MetricCounterDefinition("ATLAS_Rendering", "DispatcherPriorityChangedCount", "The Count of dispatcher priority change events", false, "#");

        /// <summary>
        /// Gets the counter to track the dispatcher queue length
        /// </summary>
        public static IMetricCounterDefinition DispatcherQueueLength => new MetricCounterDefinition("ATLAS_Rendering", "DispatcherQueueLength", "The Queue Length of the dispatcher", false, "#");

        /// <summary>
        /// Gets the counter to track the total duration of a controlled frame.
        /// </summary>
        public static IMetricCounterDefinition DisplayTotalControlledFrameDuration => new MetricCounterDefinition("ATLAS_Rendering", "DisplayTotalControlledFrameDuration", "The total duration of a rendered frame that is under our direct control.", false, "µs");

        /// <summary>
        /// Gets the counter to track the total duration of a frame.
        /// </summary>
        public static IMetricCounterDefinition DisplayTotalFrameDuration => new MetricCounterDefinition("ATLAS_Rendering", "DisplayTotalFrameDuration", "The total duration of a rendered frame.", false, "µs");

        /// <summary>
        /// Gets the counter to track the bytes allocated.
        /// </summary>
        public static IMetricCounterDefinition GcAllocatedBytesSec => new MetricCounterDefinition("ATLAS_System", "GcAllocatedBytesSec", "The # of allocated bytes", false, "B");

        /// <summary>
        /// Gets the counter to track the gen 0 collections.
        /// </summary>
        public static IMetricCounterDefinition GcGen0Collections => new MetricCounterDefinition("ATLAS_System", "GcGen0Collections", "The # of Gen 0 collections", false, "#");

        /// <summary>
        /// Gets the counter to track gen 1 collections.
        /// </summary>
        public static IMetricCounterDefinition GcGen1Collections => new MetricCounterDefinition("ATLAS_System", "GcGen1Collections", "The # of Gen 1 collections", false, "#");

        /// <summary>
        /// Gets the counter to track gen 2 collections.
        /// </summary>
        public static IMetricCounterDefinition GcGen2Collections => new MetricCounterDefinition("ATLAS_System", "GcGen2Collections", "The # of gen 2 collections", false, "#");

        /// <summary>
        /// Gets the counter to track induced collections.
        /// </summary>
        public static IMetricCounterDefinition GcInducedCollections => new MetricCounterDefinition("ATLAS_System", "GcInducedCollections", "The # of induced collections", false, "#");

        /// <summary>
        /// Gets the counter to track of time spent in garbage collection.
        /// </summary>
        public static IMetricCounterDefinition GcPercentTimeInGarbageCollection => new MetricCounterDefinition("ATLAS_System", "GcPercentTimeInGarbageCollection", "The percentage of time spent in Garbage Collection", false, "%");

        /// <summary>
        /// Gets the number of data requests per second.
        /// </summary>
        public static IMetricCounterDefinition GetDataRequestsPerSecond => new MetricCounterDefinition("ATLAS_DataAccess", "GetDataRequestsPerSecond", "The number of data requests per second.", false, "#");

        /// <summary>
        /// Gets the number of single sample point data requests per second.
        /// </summary>
        public static IMetricCounterDefinition GetSampleRequestsPerSecond => new MetricCounterDefinition("ATLAS_DataAccess", "GetSampleRequestsPerSecond", "The number of single sample point data requests per second.", false, "#");

        /// <summary>
        ///  Gets the counter to track the GPU usage percentage
        /// </summary>
        public static IMetricCounterDefinition GpuPercentUsage => new MetricCounterDefinition("ATLAS_Rendering", "GpuPercentUsage", "The GPU usage percentage", false, "%");

        /// <summary>
        ///  Gets the counter to track the initial permissable item count for cache
        /// </summary>
        public static IMetricCounterDefinition InitialCacheSize => new MetricCounterDefinition("ATLAS_DataAccess", "InitialCacheSize", "Initial permissable item count for cache", false, "#");

        /// <summary>
        /// Gets the counter to track available memory.
        /// </summary>
        public static IMetricCounterDefinition MemoryAvailableBytes => new MetricCounterDefinition("ATLAS_System", "MemoryAvailableBytes", "The available physical memory.", false, "B");

        /// <summary>
        /// Gets the counter to track the memory in all heaps.
        /// </summary>
        public static IMetricCounterDefinition MemoryBytesInAllHeaps => new MetricCounterDefinition("ATLAS_System", "MemoryBytesInAllHeaps", "The # of Bytes in all Heaps for Atlas process", false, "B");

        /// <summary>
        /// Gets the counter to track the memory in use by the Gen 2 heap of the process.
        /// </summary>
        public static IMetricCounterDefinition MemoryGen2HeapSize => new MetricCounterDefinition("ATLAS_System", "MemoryGen2HeapSize", "The Gen 2 heap size for Atlas process", false, "B");

        /// <summary>
        /// Gets the counter to track the memory in the Large Object Heap.
        /// </summary>
        public static IMetricCounterDefinition MemoryLargeObjectHeapSize => new MetricCounterDefinition("ATLAS_System", "MemoryLargeObjectHeapSize", "The Large Object Heap size for Mesl.Atlas process", false, "B");

        /// <summary>
        /// Gets the counter to track the magnitude of the page-in counter.
        /// </summary>
        public static IMetricCounterDefinition MemoryPagesInputPerSecond => new MetricCounterDefinition("ATLAS_System", "MemoryPagesInputPerSecond", "The rate at which pages are read from disk not ram", false, "#");

        /// <summary>
        /// Gets the counter to track the private bytes.
        /// </summary>
        public static IMetricCounterDefinition MemoryPrivateBytes => new MetricCounterDefinition("ATLAS_System", "MemoryPrivateBytes", "The private bytes used by Mesl.Atlas process.", false, "B");

        /// <summary>
        /// Gets the counter to track the working set.
        /// </summary>
        public static IMetricCounterDefinition MemoryWorkingSet => new MetricCounterDefinition("ATLAS_System", "MemoryWorkingSet", "The working set memory used by Mesl.Atlas process.", false, "B");

        /// <summary>
        /// Gets the counter to track the working set private.
        /// </summary>
        public static IMetricCounterDefinition MemoryWorkingSetPrivate => new MetricCounterDefinition("ATLAS_System", "MemoryWorkingSetPrivate", "The private working set memory used by Mesl.Atlas process.", false, "B");

        /// <summary>
        /// Gets the counter to track background panning timer lateness.
        /// </summary>
        public static IMetricCounterDefinition PannerNanosecondsLate => new MetricCounterDefinition("ATLAS_Panning", "PannerNanosecondsLate", "Time in ns of how late the panning timer was", false, "ns");

        /// <summary>
        /// Gets the counter to track the total IO data bytes.
        /// </summary>
        public static IMetricCounterDefinition ProcessIODataBytesPerSec => new MetricCounterDefinition("ATLAS_System", "IODataBytesPerSec", "The total IO Data bytes per second.", false, "#");

        /// <summary>
        /// Gets the counter to track the total IO data operations.
        /// </summary>
        public static IMetricCounterDefinition ProcessIODataOperationsPerSec => new MetricCounterDefinition("ATLAS_System", "IODataOperationsPerSec", "The total IO Data operations per second.", false, "#");

        /// <summary>
        /// Gets the counter to track the total read bytes.
        /// </summary>
        public static IMetricCounterDefinition ProcessIOReadBytesPerSec => new MetricCounterDefinition("ATLAS_System", "IOReadBytesPerSec", "The total of bytes read ber second.", false, "#");

        /// <summary>
        /// Gets the counter to track the total read operations.
        /// </summary>
        public static IMetricCounterDefinition ProcessIOReadOperationsPerSec => new MetricCounterDefinition("ATLAS_System", "IOReadOperationsPerSec", "The number of read operations per second.", false, "#");

        /// <summary>
        /// Gets the counter to track the total write bytes.
        /// </summary>
        public static IMetricCounterDefinition ProcessIOWriteBytesPerSec => new MetricCounterDefinition("ATLAS_System", "IOWriteBytesPerSec", "The total of bytes written per second.", false, "#");

        /// <summary>
        /// Gets the counter to track the total write operations.
        /// </summary>
        public static IMetricCounterDefinition ProcessIOWriteOperationsPerSec => new MetricCounterDefinition("ATLAS_System", "IOWriteOperationsPerSec", "The number of write operations per second.", false, "#");

        /// <summary>
        /// Gets the counter to track the processor % user time.
        /// </summary>
        public static IMetricCounterDefinition ProcessorPercentUserTime => new MetricCounterDefinition("ATLAS_System", "ProcessorPercentUserTime", "The processor % user time", false, "%");

        /// <summary>
        /// Gets the counter to track the processor queue.
        /// </summary>
        public static IMetricCounterDefinition ProcessorQueueLength => new MetricCounterDefinition("ATLAS_System", "ProcessorQueueLength", "The processor queue length", false, "#");

        /// <summary>
        /// Gets the counter to track the processor thread count.
        /// </summary>
        public static IMetricCounterDefinition ProcessorThreadCount => new MetricCounterDefinition("ATLAS_System", "ProcessorThreadCount", "The # threads used by Atlas 10", false, "#");

        /// <summary>
        /// Gets the counter to track usage time for the process.
        /// </summary>
        public static IMetricCounterDefinition ProcessPercentProcessorTime => new MetricCounterDefinition("ATLAS_System", "ProcessorPercentProcessorTime", "The % CPU for process", false, "%");

        /// <summary>
        /// Gets the counter to track the number of items in sample data result cache
        /// </summary>
        public static IMetricCounterDefinition SampleDataResultCacheItemCount => new MetricCounterDefinition("ATLAS_DataAccess", "SampleDataResultCacheItemCount", "Number of items in sample data result cache", false, "#");

        /// <summary>
        /// Gets the counter to track the signals per second.
        /// </summary>
        public static IMetricCounterDefinition SignalsPerSecond => new MetricCounterDefinition("ATLAS_Application", "SignalsPerSecond", "The number of signals sent per second.", false, "#");

        /// <summary>
        /// Gets the counter to track the total requests per second.
        /// </summary>
        public static IMetricCounterDefinition TotalRequestsPerSecond => new MetricCounterDefinition("ATLAS_DataAccess", "TotalRequestsPerSecond", "The total samples requested per second.", false, "#");

        /// <summary>
        /// Gets the counter to track the total samples requests per second.
        /// </summary>
        public static IMetricCounterDefinition TotalSamplesRequestedPerSecond => new MetricCounterDefinition("ATLAS_DataAccess", "TotalSamplesRequestedPerSecond", "The total samples requested per second.", false, "#");

        /// <summary>
        /// Gets the counter to track the average frame rendering time of the display.
        /// </summary>
        /// <param name="identifier">
        /// An identifier for the display family, e.g. Profiler.
        /// </param>
        /// <returns>
        /// The <see cref="IMetricCounterDefinition"/>.
        /// </returns>
        public static IMetricCounterDefinition DisplayAverageFrameRenderingTime(string identifier)
        {
            // The identifier becomes part of the counter name, so each display family gets its own
            // counter key. Displays passing the same identifier share one value, measured in
            // microseconds.
            return new MetricCounterDefinition("ATLAS_Rendering", $"DisplayAverageFrameRenderingTime_{identifier}", $"The average frame rendering time of the named display.", false, "µs");
        }

        /// <summary>
        /// Gets the counter to track the average frames per second for the display.
        /// </summary>
        /// <param name="identifier">
        /// An identifier for the display family, e.g. Profiler.
        /// </param>
        /// <returns>
        /// The <see cref="IMetricCounterDefinition"/>.
        /// </returns>
        public static IMetricCounterDefinition DisplayAverageFramesPerSecond(string identifier)
        {
            // A separate counter exists per identifier, reported in frames per second.
            return new MetricCounterDefinition("ATLAS_Rendering", $"DisplayAverageFramesPerSecond_{identifier}", $"The average frames per second of the named display.", false, "fps");
        }

        /// <summary>
        /// Gets the counter to track the duration of the pre-render for the display.
        /// </summary>
        /// <param name="identifier">
        /// An identifier for the display family, e.g. Profiler.
        /// </param>
        /// <returns>
        /// The <see cref="IMetricCounterDefinition"/>.
        /// </returns>
        public static IMetricCounterDefinition DisplayPreRenderDuration(string identifier)
        {
            // The counter is keyed per identifier, with durations in microseconds.
            return new MetricCounterDefinition("ATLAS_Rendering", $"DisplayPreRenderDuration_{identifier}", $"The duration of the pre-render of the named display.", false, "µs");
        }

        /// <summary>
        /// Gets the counter to track the duration of the render for the display.
        /// </summary>
        /// <param name="identifier">
        /// An identifier for the display family, e.g. Profiler.
        /// </param>
        /// <returns>
        /// The <see cref="IMetricCounterDefinition"/>.
        /// </returns>
        public static IMetricCounterDefinition DisplayRenderDuration(string identifier)
        {
            // The counter is keyed per identifier, with durations in microseconds.
            return new MetricCounterDefinition("ATLAS_Rendering", $"DisplayRenderDuration_{identifier}", $"The duration of the render of the named display.", false, "µs");
        }

        /// <summary>
        /// Gets the counter to track the update of the pre-render for the display.
        /// </summary>
        /// <param name="identifier">
        /// An identifier for the display family, e.g. Profiler.
        /// </param>
        /// <returns>
        /// The <see cref="IMetricCounterDefinition"/>.
        /// </returns>
        public static IMetricCounterDefinition DisplayUpdateDuration(string identifier)
        {
            // The counter is keyed per identifier, with microsecond units. As with every
            // definition here, a new instance is built on each call.
            return new MetricCounterDefinition("ATLAS_Rendering", $"DisplayUpdateDuration_{identifier}", $"The update of the pre-render of the named display.", false, "µs");
        }
    }
}
