using System.Threading;
using System.Windows.Threading;
using RENVINIX.Atlas.Api.Configuration;
using RENVINIX.Atlas.Api.Diagnostics;
using RENVINIX.Atlas.Platform.Interfaces;
using RENVINIX.Atlas.Platform.Interfaces.Diagnostics;

namespace RENVINIX.Atlas.Platform.Diagnostics
{
    /// <summary>
    /// Publishes per-interval counters gathered from data requests and dispatcher hooks. Work
    /// happens only when system metrics are enabled in configuration.
    /// </summary>
    internal sealed class MetricPerSecondTimer : IMetricPerSecondTimer
    {
        private readonly IAtlasMetrics atlasMetrics;
        private readonly IDispatcherAdapter dispatcherAdapter;
        private readonly bool isSystemMetricsEnabled;
        private readonly int timerIntervalInMilliseconds;
        private int dataRequestsPerSecond;
        /// <summary>
        /// Counts priority changes since the last publish and is zeroed after each read.
        /// </summary>
        private int dispatcherPriorityChanges;
        /// <summary>
        /// Tracks the number of outstanding dispatcher operations. It is never zeroed, so it
        /// reports a level rather than a rate.
        /// </summary>
        private int dispatcherQueueLength;
        private bool disposed;
        /// <summary>
        /// Acts as a 0/1 gate so only one callback body runs at a time.
        /// </summary>
        [ExcludeFromNDependAnalysis("Cannot be made read-only as it's value is changed by Interlocked operations.")]
        private int lockTimerCounter;
        private int pointRequestsPerSecond;
        private Timer pollingTimer;
        private int sampleRequestsPerSecond;

        public MetricPerSecondTimer(IDispatcherAdapter dispatcherAdapter, IAtlasMetrics atlasMetrics, IConfigurationService configurationService)
        {
            this.dispatcherAdapter = dispatcherAdapter;
            this.atlasMetrics = atlasMetrics;
            // Both settings go through TryGet, so a missing key leaves the field at whatever the
            // call writes out. Initialize and the callback test this flag before doing any work.
            configurationService.TryGetBooleanValue("Diagnostics", "Metrics", "SystemMetricsEnabled", out isSystemMetricsEnabled);
            // Used as both the due time and the period of the polling timer. The counters are
            // therefore counts per this interval; they match "per second" only when it is 1000.
            configurationService.TryGetInt32Value("Diagnostics", "Metrics", "MetricsTimerInterval", out timerIntervalInMilliseconds);
        }

        public int TimerIntervalInMilliseconds
        {
            get { return timerIntervalInMilliseconds; }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        public void AddPointsPerSecond(int pointsCount)
        {
            // Callers on any thread may add, so the add is atomic.
            Interlocked.Add(ref pointRequestsPerSecond, pointsCount);
        }

        public void AddSamplesPerSecond(int sampleCount)
        {
            Interlocked.Add(ref sampleRequestsPerSecond, sampleCount);
        }

        public void IncrementDataRequests()
        {
            // This count is published as TotalRequestsPerSecond and then zeroed.
            Interlocked.Increment(ref dataRequestsPerSecond);
        }

        /// <summary>
        /// Must run on the dispatcher thread being measured, because it hooks the dispatcher of the
        /// calling thread. A second call would attach the hooks again and double every count.
        /// </summary>
        public void Initialize()
        {
            // When disabled, no hooks are attached and no timer is created, so every counter stays
            // unpublished.
            if (!isSystemMetricsEnabled)
            {
                return;
            }

            Dispatcher dispatcher = dispatcherAdapter.FromCurrentThread();
            // Posted operations raise the queue length; completed and aborted ones lower it.
            // Together they keep it equal to the operations still pending.
            dispatcher.Hooks.OperationPosted += (s, e) => Interlocked.Increment(ref dispatcherQueueLength);
            dispatcher.Hooks.OperationCompleted += (s, e) => Interlocked.Decrement(ref dispatcherQueueLength);
            dispatcher.Hooks.OperationAborted += (s, e) => Interlocked.Decrement(ref dispatcherQueueLength);
            dispatcher.Hooks.OperationPriorityChanged += (s, e) => Interlocked.Increment(ref dispatcherPriorityChanges);

            // Starts only after the hooks exist, so the first publish already sees queue changes.
            StartTimer();
        }

        /// <summary>
        /// Only records the disposed state. The polling timer and the dispatcher hooks are left as
        /// they are.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!disposed)
            {
                disposed = true;
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread for each tick, and once synchronously from StartTimer.
        /// </summary>
        private void ExecuteOnCallback(object state)
        {
            if (!isSystemMetricsEnabled)
            {
                return;
            }

            // Allow only one thread to enter at a time.
            if (Interlocked.CompareExchange(ref lockTimerCounter, 1, 0) == 0)
            {
                // With no metrics sink, nothing is read or reset, and the counters keep growing
                // until a sink exists.
                if (atlasMetrics != null)
                {
                    // Get data
                    GetDispatcherQueueLength();
                    GetDispatcherPriorityChanges();

                    // Set the data to be 0 after reading; a count per second functionality
                    ResetTotalSQLRaceSamples();
                    ResetDataPerSecCounter();
                    ResetSamplesPerSecCounter();
                    ResetEventsPerSecCounter();
                    ResetTotalSamplesRequestedPerSecond();
                }

                // Release after we are done
                Interlocked.Add(ref lockTimerCounter, -1);
            }
        }

        /// <summary>
        /// Gets the dispatcher priority changed.
        /// </summary>
        private void GetDispatcherPriorityChanges()
        {
            // The value is published before it is zeroed. For example, 7 changes during an
            // interval give a reported 7, and the next interval starts from 0.
            atlasMetrics.SetCounterValue(MetricCounterDefinitions.DispatcherPriorityChangeCount, dispatcherPriorityChanges);
            Interlocked.Exchange(ref dispatcherPriorityChanges, 0);
        }

        /// <summary>
        /// Gets the dispatcher Queue Length.
        /// </summary>
        private void GetDispatcherQueueLength()
        {
            // Reported as is, without a reset, because it is the current backlog.
            atlasMetrics.SetCounterValue(MetricCounterDefinitions.DispatcherQueueLength, dispatcherQueueLength);
        }

        /// <summary>
        /// Resets the data per sec counter.
        /// </summary>
        private void ResetDataPerSecCounter()
        {
            atlasMetrics.SetCounterValue(MetricCounterDefinitions.GetDataRequestsPerSecond, pointRequestsPerSecond);
            pointRequestsPerSecond = 0;
        }

        /// <summary>
        /// Resets the events Per Sec Counter
        /// This is put in place as per the service architecture document that the event data should 
        /// be recieved, but this is not yet implemented in Atlas.
        /// Therefore the output of this metric will be 0 always
        /// </summary>
        private void ResetEventsPerSecCounter()
        {
            // Always publishes 0 for signals per second.
            atlasMetrics.SetCounterValue(MetricCounterDefinitions.SignalsPerSecond, 0);
        }

        /// <summary>
        /// Resets the samples per sec counter.
        /// </summary>
        private void ResetSamplesPerSecCounter()
        {
            atlasMetrics.SetCounterValue(MetricCounterDefinitions.GetSampleRequestsPerSecond, sampleRequestsPerSecond);
            sampleRequestsPerSecond = 0;
        }

        /// <summary>
        /// Resets the total samples Requested Per Second
        /// This is put in place as per the service architecture document
        /// Therefore the output of this metric will be 0 always
        /// </summary>
        private void ResetTotalSamplesRequestedPerSecond()
        {
            // Always publishes 0 for total samples requested per second.
            atlasMetrics.SetCounterValue(MetricCounterDefinitions.TotalSamplesRequestedPerSecond, 0);
        }

        /// <summary>
        /// Resets the total sql race samples.
        /// </summary>
        private void ResetTotalSQLRaceSamples()
        {
            // Publishes the data request count as TotalRequestsPerSecond, despite the method name.
            atlasMetrics.SetCounterValue(MetricCounterDefinitions.TotalRequestsPerSecond, dataRequestsPerSecond);
            dataRequestsPerSecond = 0;
        }


        /// <summary>
        /// Starts the timer
        /// </summary>
        private void StartTimer()
        {
            // The null check makes repeated calls create only one timer.
            if (pollingTimer == null && isSystemMetricsEnabled)
            {
                // Uses the same value for the first delay and the period.
                pollingTimer = new Timer(ExecuteOnCallback, null, TimerIntervalInMilliseconds, TimerIntervalInMilliseconds);
                // Publishes immediately on the calling thread instead of waiting a full interval
                // for the first values.
                ExecuteOnCallback(null);
            }
        }
    }
}
