using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using RENVINIX.Atlas.Api.Configuration;
using RENVINIX.Atlas.Api.Diagnostics;
using RENVINIX.Atlas.Platform.Diagnostics.MetricCounters.Abstracts;
using RENVINIX.Atlas.Platform.Interfaces.Diagnostics;

namespace RENVINIX.Atlas.Platform.Diagnostics.MetricCounters
{
    /// <summary>
    /// Polls every registered provider on a timer and logs what they return, if system metrics are
    /// enabled in the settings.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal sealed class SystemPerformanceMetrics : ISystemPerformanceMetrics, IDisposable
    {
        private readonly bool isSystemMetricsEnabled;
        private readonly IMetricLogger metricLogger;
        private readonly IMetricProvidersRegistrant metricProvidersRegistrant;
        private readonly int timerIntervalInMilliseconds;
        private bool disposed;

        [ExcludeFromNDependAnalysis("Cannot be made read-only as it's value is changed by Interlocked operations.")]
        private int lockTimerCounter;

        private Timer pollingTimer;

        /// <summary>
        ///    Initializes a new instance of the  <see cref="SystemPerformanceMetrics" />.
        /// </summary>
        public SystemPerformanceMetrics(IMetricProvidersRegistrant metricProvidersRegistrant, IConfigurationService configurationService, IMetricLogger metricLogger)
        {
            this.metricProvidersRegistrant = metricProvidersRegistrant;
            this.metricLogger = metricLogger;

            // The setting is read once here, so later changes to the configuration do not take
            // effect until a new instance is created.
            configurationService.TryGetBooleanValue("Diagnostics", "Metrics",
                                                    "SystemMetricsEnabled", out isSystemMetricsEnabled);
            configurationService.TryGetInt32Value("Diagnostics", "Metrics",
                                                  "MetricsTimerInterval", out timerIntervalInMilliseconds);

            this.metricProvidersRegistrant.Register();
        }

        /// <summary>
        ///    Disposes all managed and unmanaged allocated to class resources.
        /// </summary>
        public void Dispose()
        {
            if (!disposed)
            {
                Stop();
                disposed = true;
            }
        }

        /// <summary>
        ///     Initialises the performance data provider.
        /// </summary>
        public void Start()
        {
            if (pollingTimer != null || !isSystemMetricsEnabled)
            {
                return;
            }

            // The timer's first tick comes after one interval, so the direct call below gives an
            // immediate first sample.
            pollingTimer = new(LogMetrics, null, timerIntervalInMilliseconds, timerIntervalInMilliseconds);

            LogMetrics(null);
        }

        /// <summary>
        ///     Stops the performance data provider.
        /// </summary>
        public void Stop()
        {
            if (pollingTimer == null)
            {
                return;
            }

            pollingTimer.Dispose();
            pollingTimer = null;
        }

        private void LogMetrics(object state)
        {
            if (!isSystemMetricsEnabled)
            {
                return;
            }

            // Do not enter if the previous call is still processing
            if (lockTimerCounter != 0)
            {
                return;
            }

            // Lock access
            _ = Interlocked.Add(ref lockTimerCounter, 1);

            try
            {
                // Send an event to every provider asking for a counter refresh
                foreach (IMetricProvider provider in metricProvidersRegistrant.GetRegisteredProviders())
                {
                    // The decrement below runs even if a provider throws, so later polls still run.
                    metricLogger.LogMetrics(provider.Provide());
                }
            }
            catch (Exception)
            {
                // A failed poll is dropped; the next timer tick samples again.
            }
            finally
            {
                // Unlock access
                _ = Interlocked.Add(ref lockTimerCounter, -1);
            }
        }
    }
}
