/*
 * Samples a fixed set of Windows performance counters for the current process, the CLR heap and
 * the whole machine, and passes each reading to the metrics sink on a repeating timer. The
 * constructor reads the enable flag and the interval from configuration. Start creates the timer
 * and also takes one sample at once. On each tick, a getter for every counter creates that counter
 * on first use and reads it under a shared lock; if a read fails, the counter is dropped so a
 * later tick creates it again. Stop ends sampling, and Dispose stops the timer and then releases
 * the counters under that same lock.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using RENVINIX.Atlas.Api.Configuration;
using RENVINIX.Atlas.Api.Diagnostics;
using RENVINIX.Atlas.Platform.Interfaces.Diagnostics;

namespace RENVINIX.Atlas.Platform.Diagnostics
{
  [ExcludeFromCodeCoverage]
  internal sealed class MetricsSystemPerformance : IMetricsSystemPerformance, IDisposable
  {
    private readonly IAtlasMetrics atlasMetrics;
    /// <summary>
    /// Read once in the constructor. When false, Start creates no timer and the callback returns at
    /// once.
    /// </summary>
    private readonly bool isSystemMetricsEnabled;
    /// <summary>
    /// Used as both the first delay and the period of the timer. A value of 5000 samples 5 s after
    /// Start and then every 5 s, in addition to the sample Start takes at once.
    /// </summary>
    private readonly int timerIntervalInMilliseconds;
    /// <summary>
    /// Taken once at construction and used as the instance name for the per-process counter
    /// categories.
    /// </summary>
    private readonly string atlasProcess = Process.GetCurrentProcess().ProcessName;

    /// <summary>
    /// Set by the private Dispose so a second call releases nothing.
    /// </summary>
    private bool disposed;
    /// <summary>
    /// Each counter field starts null and is filled by its getter on first use. Null means the
    /// counter was never created or was dropped after a failed read; either way, the next sample
    /// tries to create it again.
    /// </summary>
    private PerformanceCounter gcAllocatedBytesSec;
    private PerformanceCounter gcGen0Collections;
    private PerformanceCounter gcGen1Collections;
    private PerformanceCounter gcGen2Collections;
    private PerformanceCounter gcInducedCollections;
    private PerformanceCounter gcPercentTimeInGarbageCollection;
    private PerformanceCounter ioDataBytesPerSec;
    private PerformanceCounter ioDataOperationsPerSec;
    private PerformanceCounter ioReadBytesPerSec;
    private PerformanceCounter ioReadOperationsPerSec;
    private PerformanceCounter ioWriteBytesPerSec;
    private PerformanceCounter ioWriteOperationsPerSec;

    /// <summary>
    /// Nonzero while a sampling pass runs. A tick that sees it nonzero skips its pass instead of
    /// waiting, so a slow pass turns the next tick into a no-op rather than a second set of reads.
    /// </summary>
    [ExcludeFromNDependAnalysis("Cannot be made read-only as it's value is changed by Interlocked operations.")]
    private int lockTimerCounter;

    private PerformanceCounter memoryAvailableBytes;
    private PerformanceCounter memoryBytesInAllHeaps;
    private PerformanceCounter memoryDisplayGroupsInputPerSecond;
    private PerformanceCounter memoryGen2HeapSize;
    private PerformanceCounter memoryLargeObjectHeapSize;
    private PerformanceCounter memoryPrivateBytes;
    private PerformanceCounter memoryWorkingSet;
    private PerformanceCounter memoryWorkingSetPrivate;

    /// <summary>
    /// Set by GetPerfCounters and cleared by Stop. While it is non-null, a repeat Start does
    /// nothing.
    /// </summary>
    private Timer pollingTimer;
    private PerformanceCounter processPercentUserTime;
    private PerformanceCounter processThreadCount;
    private PerformanceCounter processorPercentProcessorTime;
    private PerformanceCounter processorQueueLength;
    /// <summary>
    /// Shared by GetCounterValue and Dispose, so a counter is not disposed while NextValue runs on
    /// it.
    /// </summary>
    private readonly object gate = new object();

    /// <summary>
    /// Reads only configuration. No counter or timer exists until Start.
    /// </summary>
    public MetricsSystemPerformance(IAtlasMetrics atlasMetrics, IConfigurationService configurationService)
    {
      this.atlasMetrics = atlasMetrics;
      configurationService.TryGetBooleanValue("Diagnostics", "Metrics", "SystemMetricsEnabled",
          out this.isSystemMetricsEnabled);
      configurationService
          .TryGetInt32Value("Diagnostics", "Metrics", "MetricsTimerInterval", out this.timerIntervalInMilliseconds);
    }

    /// <summary>
    /// Calls the private overload with true, so the timer is stopped and the counters are released.
    /// </summary>
    public void Dispose()
    {
      Dispose(true);
    }

    /// <summary>
    /// The enable-flag check and the repeat-start check both live in GetPerfCounters.
    /// </summary>
    public void Start()
    {
      this.GetPerfCounters();
    }

    /// <summary>
    /// Disposing the timer stops further ticks. The counters stay open, so a later Start builds a
    /// new timer and reuses them.
    /// </summary>
    public void Stop()
    {
      if (this.pollingTimer != null)
      {
        this.pollingTimer.Dispose();
        this.pollingTimer = null;
      }
    }

    /// <summary>
    /// Stops the timer before taking the lock, then disposes the counters inside it. The array
    /// holds the fields as they are at that moment; null entries are counters that were never
    /// created or were already dropped.
    /// </summary>
    private void Dispose(bool disposing)
    {
      if (!this.disposed)
      {
        if (disposing)
        {
          this.Stop();
          lock (gate)
          {
            foreach (var counter in new[]
            {
              this.gcAllocatedBytesSec, this.gcGen0Collections, this.gcGen1Collections, this.gcGen2Collections,
              this.gcInducedCollections, this.gcPercentTimeInGarbageCollection, this.ioDataBytesPerSec,
              this.ioDataOperationsPerSec, this.ioReadBytesPerSec, this.ioReadOperationsPerSec,
              this.ioWriteBytesPerSec, this.ioWriteOperationsPerSec, this.memoryAvailableBytes,
              this.memoryBytesInAllHeaps, this.memoryDisplayGroupsInputPerSecond, this.memoryGen2HeapSize,
              this.memoryLargeObjectHeapSize, this.memoryPrivateBytes, this.memoryWorkingSet,
              this.memoryWorkingSetPrivate, this.processPercentUserTime, this.processThreadCount,
              this.processorPercentProcessorTime, this.processorQueueLength
            })
            {
              if (counter != null)
              {
                counter.Dispose();
              }
            }
          }
        }

        // Set even when disposing is false, so the guard above turns any later call into a no-op.
        this.disposed = true;
      }
    }

    /// <summary>
    /// Returns null instead of throwing when the counter cannot be opened, so every getter treats a
    /// missing counter as "no reading". When useAtlasProcess is true, the three-argument form names
    /// the current process as the instance; the machine-wide Memory and System categories pass
    /// false.
    /// </summary>
    private PerformanceCounter GetCounterInstance(string category, string counter, bool useAtlasProcess)
    {
      if (useAtlasProcess)
      {
        try
        {
          return new PerformanceCounter(category, counter, this.atlasProcess);
        }
        catch (Exception)
        {
          return null;
        }
      }
      else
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

    /// <summary>
    /// Takes the field by reference so that, after a failed read, it can close, dispose and null
    /// the caller's own field. The next call of that getter then opens a fresh counter. A failed
    /// read returns null, which GetRecordMetric treats as nothing to log.
    /// </summary>
    private double? GetCounterValue(ref PerformanceCounter counterInUse)
    {
      try
      {
        lock (gate)
        {
          // For rate and percentage counters, the first NextValue on a new instance returns 0, so
          // the first sample after each creation, or re-creation after a failure, logs 0.
          return counterInUse.NextValue();
        }
      }
      catch (Exception)
      {
        if (counterInUse != null)
        {
          counterInUse.Close();
          counterInUse.Dispose();
          counterInUse = null;
        }
      }

      return null;
    }

    /// <summary>
    /// Creates the counter on first use and then reads it. Every getter below has the same shape
    /// and differs only in category, counter name and whether the process instance is used.
    /// </summary>
    private double? GetGcAllocatedBytesSec()
    {
      if (this.gcAllocatedBytesSec == null)
      {
        this.gcAllocatedBytesSec = this.GetCounterInstance(".NET CLR Memory", "Allocated Bytes/sec", true);
      }

      return this.gcAllocatedBytesSec == null ? null : this.GetCounterValue(ref this.gcAllocatedBytesSec);
    }

    private double? GetGcGen0Collections()
    {
      if (this.gcGen0Collections == null)
      {
        // The collection counts are running totals since the process started, not per-interval
        // rates, so successive samples only rise.
        this.gcGen0Collections = this.GetCounterInstance(".NET CLR Memory", "# Gen 0 Collections", true);
      }

      return this.gcGen0Collections == null ? null : this.GetCounterValue(ref this.gcGen0Collections);
    }

    private double? GetGcGen1Collections()
    {
      if (this.gcGen1Collections == null)
      {
        this.gcGen1Collections = this.GetCounterInstance(".NET CLR Memory", "# Gen 1 Collections", true);
      }

      return this.gcGen1Collections == null ? null : this.GetCounterValue(ref this.gcGen1Collections);
    }

    private double? GetGcGen2Collections()
    {
      if (this.gcGen2Collections == null)
      {
        this.gcGen2Collections = this.GetCounterInstance(".NET CLR Memory", "# Gen 2 Collections", true);
      }

      return this.gcGen2Collections == null ? null : this.GetCounterValue(ref this.gcGen2Collections);
    }

    private double? GetGcInducedCollections()
    {
      if (this.gcInducedCollections == null)
      {
        this.gcInducedCollections = this.GetCounterInstance(".NET CLR Memory", "# Induced GC", true);
      }

      return this.gcInducedCollections == null ? null : this.GetCounterValue(ref this.gcInducedCollections);
    }

    private double? GetGcPercentTimeInGarbageCollection()
    {
      if (this.gcPercentTimeInGarbageCollection == null)
      {
        this.gcPercentTimeInGarbageCollection = this.GetCounterInstance(".NET CLR Memory", "% Time in GC", true);
      }

      return this.gcPercentTimeInGarbageCollection == null
          ? null
          : this.GetCounterValue(ref this.gcPercentTimeInGarbageCollection);
    }

    private double? GetMemoryAvailableBytes()
    {
      if (this.memoryAvailableBytes == null)
      {
        // Available Bytes is machine-wide, so no instance name is given.
        this.memoryAvailableBytes = this.GetCounterInstance("Memory", "Available Bytes", false);
      }

      return this.memoryAvailableBytes == null ? null : this.GetCounterValue(ref this.memoryAvailableBytes);
    }

    private double? GetMemoryBytesInAllHeaps()
    {
      if (this.memoryBytesInAllHeaps == null)
      {
        this.memoryBytesInAllHeaps = this.GetCounterInstance(".NET CLR Memory", "# Bytes in all Heaps", true);
      }

      return this.memoryBytesInAllHeaps == null ? null : this.GetCounterValue(ref this.memoryBytesInAllHeaps);
    }

    /// <summary>
    /// Reads the machine-wide Pages Input/sec counter, which the callback logs under
    /// MemoryPagesInputPerSecond.
    /// </summary>
    private double? GetMemoryDisplayGroupsInputPerSecond()
    {
      if (this.memoryDisplayGroupsInputPerSecond == null)
      {
        this.memoryDisplayGroupsInputPerSecond = this.GetCounterInstance("Memory", "Pages Input/sec", false);
      }

      return this.memoryDisplayGroupsInputPerSecond == null
          ? null
          : this.GetCounterValue(ref this.memoryDisplayGroupsInputPerSecond);
    }

    private double? GetMemoryGen2HeapSize()
    {
      if (this.memoryGen2HeapSize == null)
      {
        this.memoryGen2HeapSize = this.GetCounterInstance(".NET CLR Memory", "Gen 2 heap size", true);
      }

      return this.memoryGen2HeapSize == null ? null : this.GetCounterValue(ref this.memoryGen2HeapSize);
    }

    private double? GetMemoryLargeObjectHeapSize()
    {
      if (this.memoryLargeObjectHeapSize == null)
      {
        this.memoryLargeObjectHeapSize = this.GetCounterInstance(".NET CLR Memory", "Large Object Heap size", true);
      }

      return this.memoryLargeObjectHeapSize == null ? null : this.GetCounterValue(ref this.memoryLargeObjectHeapSize);
    }

    private double? GetMemoryPrivateBytes()
    {
      if (this.memoryPrivateBytes == null)
      {
        // Process-category counters are opened with the process name as the instance.
        this.memoryPrivateBytes = this.GetCounterInstance("Process", "Private Bytes", true);
      }

      return this.memoryPrivateBytes == null ? null : this.GetCounterValue(ref this.memoryPrivateBytes);
    }

    private double? GetMemoryWorkingSet()
    {
      if (this.memoryWorkingSet == null)
      {
        this.memoryWorkingSet = this.GetCounterInstance("Process", "Working Set", true);
      }

      return this.memoryWorkingSet == null ? null : this.GetCounterValue(ref this.memoryWorkingSet);
    }

    private double? GetMemoryWorkingSetPrivate()
    {
      if (this.memoryWorkingSetPrivate == null)
      {
        this.memoryWorkingSetPrivate = this.GetCounterInstance("Process", "Working Set - Private", true);
      }

      return this.memoryWorkingSetPrivate == null ? null : this.GetCounterValue(ref this.memoryWorkingSetPrivate);
    }

    /// <summary>
    /// Returns without effect when a timer already exists or metrics are disabled. Otherwise the
    /// timer first fires only after one interval, so the direct call below supplies the immediate
    /// first sample.
    /// </summary>
    private void GetPerfCounters()
    {
      if (this.pollingTimer != null || this.isSystemMetricsEnabled == false)
      {
        return;
      }

      // With an interval of 0, the timer fires once straight away and never repeats, so only that
      // tick and the direct call sample.
      this.pollingTimer = new Timer(this.GetRecordMetricOnTimerCallback, null, this.timerIntervalInMilliseconds,
          this.timerIntervalInMilliseconds);

      this.GetRecordMetricOnTimerCallback(null);
    }

    private double? GetProcessIODataBytesPerSec()
    {
      if (this.ioDataBytesPerSec == null)
      {
        this.ioDataBytesPerSec = this.GetCounterInstance("Process", "IO Data Bytes/sec", true);
      }

      return this.ioDataBytesPerSec == null ? null : this.GetCounterValue(ref this.ioDataBytesPerSec);
    }

    private double? GetProcessIODataOperationsPerSec()
    {
      if (this.ioDataOperationsPerSec == null)
      {
        this.ioDataOperationsPerSec = this.GetCounterInstance("Process", "IO Data Operations/sec", true);
      }

      return this.ioDataOperationsPerSec == null ? null : this.GetCounterValue(ref this.ioDataOperationsPerSec);
    }

    private double? GetProcessIOReadBytesPerSec()
    {
      if (this.ioReadBytesPerSec == null)
      {
        this.ioReadBytesPerSec = this.GetCounterInstance("Process", "IO Read Bytes/sec", true);
      }

      return this.ioReadBytesPerSec == null ? null : this.GetCounterValue(ref this.ioReadBytesPerSec);
    }

    private double? GetProcessIOReadOperationsPerSec()
    {
      if (this.ioReadOperationsPerSec == null)
      {
        this.ioReadOperationsPerSec = this.GetCounterInstance("Process", "IO Read Operations/sec", true);
      }

      return this.ioReadOperationsPerSec == null ? null : this.GetCounterValue(ref this.ioReadOperationsPerSec);
    }

    private double? GetProcessIOWriteBytesPerSec()
    {
      if (this.ioWriteBytesPerSec == null)
      {
        this.ioWriteBytesPerSec = this.GetCounterInstance("Process", "IO Write Bytes/sec", true);
      }

      return this.ioWriteBytesPerSec == null ? null : this.GetCounterValue(ref this.ioWriteBytesPerSec);
    }

    private double? GetProcessIOWriteOperationsPerSec()
    {
      if (this.ioWriteOperationsPerSec == null)
      {
        this.ioWriteOperationsPerSec = this.GetCounterInstance("Process", "IO Write Operations/sec", true);
      }

      return this.ioWriteOperationsPerSec == null ? null : this.GetCounterValue(ref this.ioWriteOperationsPerSec);
    }

    /// <summary>
    /// Reads the per-process % Processor Time. This counter sums over all cores, so on a machine
    /// with several cores it can exceed 100.
    /// </summary>
    private double? GetProcessPercentProcessorTime()
    {
      if (this.processorPercentProcessorTime == null)
      {
        this.processorPercentProcessorTime = this.GetCounterInstance("Process", "% Processor Time", true);
      }

      return this.processorPercentProcessorTime == null
          ? null
          : this.GetCounterValue(ref this.processorPercentProcessorTime);
    }

    private double? GetProcessPercentUserTime()
    {
      if (this.processPercentUserTime == null)
      {
        this.processPercentUserTime = this.GetCounterInstance("Process", "% User Time", true);
      }

      return this.processPercentUserTime == null ? null : this.GetCounterValue(ref this.processPercentUserTime);
    }

    private double? GetProcessThreadCount()
    {
      if (this.processThreadCount == null)
      {
        this.processThreadCount = this.GetCounterInstance("Process", "Thread Count", true);
      }

      return this.processThreadCount == null ? null : this.GetCounterValue(ref this.processThreadCount);
    }

    private double? GetProcessorQueueLength()
    {
      if (this.processorQueueLength == null)
      {
        // The System category has no instances, hence false.
        this.processorQueueLength = this.GetCounterInstance("System", "Processor Queue Length", false);
      }

      return this.processorQueueLength == null ? null : this.GetCounterValue(ref this.processorQueueLength);
    }

    /// <summary>
    /// A null reading logs nothing, so a missing or failed counter leaves a gap for that metric in
    /// that tick only.
    /// </summary>
    private void GetRecordMetric(double? metricToLog, IMetricCounterDefinition metric)
    {
      if (metricToLog.HasValue)
        this.atlasMetrics.LogCounterValue(metric, Convert.ToDouble(metricToLog));
    }

    /// <summary>
    /// Runs on a thread-pool thread for timer ticks, and on the caller's thread for the first
    /// sample taken from Start.
    /// </summary>
    private void GetRecordMetricOnTimerCallback(object state)
    {
      if (this.isSystemMetricsEnabled == false)
        return;

      // Skips the whole pass when another pass has not yet lowered the counter back to zero.
      if (this.lockTimerCounter == 0)
      {
        Interlocked.Add(ref this.lockTimerCounter, 1);

        // The order of these calls only decides the order in which counters are read and logged. A
        // failed counter read yields null here and does not stop the reads that follow.
        this.GetRecordMetric(this.GetMemoryWorkingSetPrivate(), MetricCounterDefinitions.MemoryWorkingSetPrivate);
        this.GetRecordMetric(this.GetMemoryPrivateBytes(), MetricCounterDefinitions.MemoryPrivateBytes);
        this.GetRecordMetric(this.GetMemoryWorkingSet(), MetricCounterDefinitions.MemoryWorkingSet);
        this.GetRecordMetric(this.GetMemoryAvailableBytes(), MetricCounterDefinitions.MemoryAvailableBytes);
        this.GetRecordMetric(this.GetMemoryBytesInAllHeaps(), MetricCounterDefinitions.MemoryBytesInAllHeaps);
        this.GetRecordMetric(this.GetMemoryLargeObjectHeapSize(), MetricCounterDefinitions.MemoryLargeObjectHeapSize);
        this.GetRecordMetric(this.GetMemoryGen2HeapSize(), MetricCounterDefinitions.MemoryGen2HeapSize);
        this.GetRecordMetric(this.GetMemoryDisplayGroupsInputPerSecond(),
            MetricCounterDefinitions.MemoryPagesInputPerSecond);
        this.GetRecordMetric(this.GetGcPercentTimeInGarbageCollection(),
            MetricCounterDefinitions.GcPercentTimeInGarbageCollection);
        this.GetRecordMetric(this.GetGcGen0Collections(), MetricCounterDefinitions.GcGen0Collections);
        this.GetRecordMetric(this.GetGcGen1Collections(), MetricCounterDefinitions.GcGen1Collections);
        this.GetRecordMetric(this.GetGcGen2Collections(), MetricCounterDefinitions.GcGen2Collections);
        this.GetRecordMetric(this.GetGcInducedCollections(), MetricCounterDefinitions.GcInducedCollections);
        this.GetRecordMetric(this.GetGcAllocatedBytesSec(), MetricCounterDefinitions.GcAllocatedBytesSec);
        this.GetRecordMetric(this.GetProcessorQueueLength(), MetricCounterDefinitions.ProcessorQueueLength);
        this.GetRecordMetric(this.GetProcessPercentUserTime(), MetricCounterDefinitions.ProcessorPercentUserTime);
        this.GetRecordMetric(this.GetProcessPercentProcessorTime(),
            MetricCounterDefinitions.ProcessPercentProcessorTime);
        this.GetRecordMetric(this.GetProcessThreadCount(), MetricCounterDefinitions.ProcessorThreadCount);
        this.GetRecordMetric(this.GetProcessIODataBytesPerSec(), MetricCounterDefinitions.ProcessIODataBytesPerSec);
        this.GetRecordMetric(this.GetProcessIODataOperationsPerSec(),
            MetricCounterDefinitions.ProcessIODataOperationsPerSec);
        this.GetRecordMetric(this.GetProcessIOReadBytesPerSec(), MetricCounterDefinitions.ProcessIOReadBytesPerSec);
        this.GetRecordMetric(this.GetProcessIOReadOperationsPerSec(),
            MetricCounterDefinitions.ProcessIOReadOperationsPerSec);
        this.GetRecordMetric(this.GetProcessIOWriteBytesPerSec(), MetricCounterDefinitions.ProcessIOWriteBytesPerSec);
        this.GetRecordMetric(this.GetProcessIOWriteOperationsPerSec(),
            MetricCounterDefinitions.ProcessIOWriteOperationsPerSec);

        // Lowers the pass counter back to zero so the next tick can sample again.
        Interlocked.Add(ref this.lockTimerCounter, -1);
      }
    }
  }
}
