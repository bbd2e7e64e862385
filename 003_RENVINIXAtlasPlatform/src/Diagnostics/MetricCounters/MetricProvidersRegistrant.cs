/*
 * Builds the list of performance metric providers once and hands it to callers that poll them.
 * Register fills the list under a lock, and the isRegistered flag makes later calls return without
 * adding duplicates. Providers are added in a fixed order: .NET Core, process, system, then
 * memory. GetRegisteredProviders returns the live list itself as a read-only view, so it is empty
 * until Register has run.
 */
using System.Collections.Generic;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Platform.Diagnostics.MetricCounters.Abstracts;
using RENVINIX.Atlas.Platform.Diagnostics.MetricCounters.Providers;

namespace RENVINIX.Atlas.Platform.Diagnostics.MetricCounters
{
    public class MetricProvidersRegistrant(ILogger logger) : IMetricProvidersRegistrant
    {
        /// <summary>
        /// Filled only inside Register while holding registerLock. After that it is only read.
        /// </summary>
        private readonly List<IMetricProvider> performanceCounterDataProviders = [];
        private readonly object registerLock = new();
        /// <summary>
        /// Set only after all four providers are added, so a second Register call adds nothing.
        /// </summary>
        private bool isRegistered;

        public IReadOnlyList<IMetricProvider> GetRegisteredProviders()
        {
            return performanceCounterDataProviders;
        }

        public void Register()
        {
            lock (registerLock)
            {
                if (isRegistered is true)
                {
                    return;
                }

                RegisterNetCoreCounters();
                RegisterProcessCounters();
                RegisterSystemCounters();
                RegisterMemoryCounters();

                isRegistered = true;
            }
        }

        private void RegisterMemoryCounters()
        {
            performanceCounterDataProviders.Add(new MemoryPerformanceMetricProvider());
        }

        private void RegisterNetClrCounters()
        {
            performanceCounterDataProviders.Add(new NetClrMemoryPerformanceProvider());
        }

        private void RegisterNetCoreCounters()
        {
            // Only this provider receives the logger.
            performanceCounterDataProviders.Add(new NetCorePerformanceDataProvider(logger));
        }

        private void RegisterProcessCounters()
        {
            performanceCounterDataProviders.Add(new ProcessPerformanceProvider());
        }

        private void RegisterSystemCounters()
        {
            performanceCounterDataProviders.Add(new SystemPerformanceMetricProvider());
        }
    }
}
