/*
 * Front end for metrics: counters, timers and direct value logging, all passed on to the injected
 * record providers. Both enable flags are read once in the constructor, after default values are
 * registered, and stay fixed for the life of the instance. Timers are kept in a concurrent map
 * keyed by definition name plus an optional identifier. GetMetricTimer creates or reuses them,
 * Pause and Resume act on them, and StopMetric or RemoveMetric take them out. While metrics are
 * disabled, counters and timers come back as shared null objects and the counter methods do
 * nothing. The Log methods, CancelMetric, RemoveMetric and GetStopwatchMetric do not check the
 * flag.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using RENVINIX.Atlas.Api.Configuration;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Diagnostics;
using RENVINIX.Atlas.Platform.Properties;
using RENVINIX.Atlas.Platform.Interfaces.Diagnostics;

namespace RENVINIX.Atlas.Platform.Diagnostics
{
    internal class AtlasMetrics : IAtlasMetrics
    {
        /// <summary>
        /// Shared null objects handed out while metrics are disabled; one instance of each serves
        /// every caller.
        /// </summary>
        private static readonly NullMetricCounter NullMetricCounter = new NullMetricCounter();
        private static readonly NullMetricTimer NullMetricTimer = new NullMetricTimer();
        private readonly IEnumerable<IMetricRecordProvider> providers;


        private readonly bool areMetricsEnabled;
        private readonly bool areSystemMetricsEnabled;
        private readonly IConfigurationService configurationService;
        private readonly ILogger logger;
        /// <summary>
        /// Open timers keyed by GetMetricEventKey. A completed timer stays here until its key is
        /// reused in GetMetricTimer, removed or cancelled.
        /// </summary>
        private readonly ConcurrentDictionary<string, IMetricTimer> metricEvents;
        private readonly IMetricCounterFactory metricCounterFactory;
        private readonly IMetricTimerFactory metricTimerFactory;
        private readonly IStopwatchMetricFactory stopWatchMetricFactory;

        public AtlasMetrics(
            ILogger logger,
            IConfigurationService configurationService,
            IMetricCounterFactory metricCounterFactory,
            IMetricTimerFactory metricTimerFactory,
            IStopwatchMetricFactory stopWatchMetricFactory,
            IEnumerable<IMetricRecordProvider> providers)
        {
            this.logger = logger;
            this.configurationService = configurationService;
            this.metricCounterFactory = metricCounterFactory;
            this.metricTimerFactory = metricTimerFactory;
            this.stopWatchMetricFactory = stopWatchMetricFactory;
            this.providers = providers;
            metricEvents = new ConcurrentDictionary<string, IMetricTimer>();
            // Must run before the two reads below. It registers false for both flags and 1000 for
            // MetricsTimerInterval, a setting this class does not read itself.
            InitialiseDefaultSettings();
            // Read only once, here, so later configuration changes do not reach this instance's
            // flags.
            configurationService.TryGetBooleanValue(PlatformResources.SettingsCategoryDiagnostics,
                                                    PlatformResources.SettingsSubCategoryMetrics,
                                                    "SystemMetricsEnabled",
                                                    out areSystemMetricsEnabled);

            configurationService.TryGetBooleanValue(PlatformResources.SettingsCategoryDiagnostics,
                                                    PlatformResources.SettingsSubCategoryMetrics,
                                                    "Enabled",
                                                    out areMetricsEnabled);
        }

        /// <summary>
        /// Static handle with a public setter; nothing in this class assigns it.
        /// </summary>
        public static IAtlasMetrics Instance { get; set; }

        public bool IsMetricsEnabled => areMetricsEnabled;
        public bool IsSystemMetricsEnabled => areSystemMetricsEnabled;

        /// <summary>
        /// Not gated by IsMetricsEnabled. It removes the timer for this definition and token and
        /// cancels it, and does nothing for a null definition or an unknown key.
        /// </summary>
        public void CancelMetric(IMetricDefinition definition, object token)
        {
            if (definition == null)
            {
                return;
            }

            if (metricEvents.TryRemove(GetMetricEventKey(definition, token), out var eventInfo))
            {
                eventInfo.Cancel();
            }
        }

        /// <summary>
        /// The flag check skips even the call to GetMetricCounter, which would return the shared
        /// null counter when disabled. The other counter helpers below follow the same pattern.
        /// </summary>
        public void Decrement(IMetricCounterDefinition definition)
        {
            if (IsMetricsEnabled)
            {
                GetMetricCounter(definition).Decrement();
            }
        }

        public void DecrementCounterBy(IMetricCounterDefinition definition, int count)
        {
            if (IsMetricsEnabled)
            {
                GetMetricCounter(definition).DecrementBy(count);
            }
        }

        /// <summary>
        /// Asks the factory for a counter on every call, because this class caches no counters; any
        /// counter state must live behind the factory or the providers.
        /// </summary>
        public IMetricCounter GetMetricCounter(IMetricCounterDefinition definition)
        {
            if (!IsMetricsEnabled)
            {
                return NullMetricCounter;
            }

            var counter = metricCounterFactory.Create(providers, definition);
            return counter;
        }

        /// <summary>
        /// Reuses the stored timer for this key while it is not completed. Otherwise it builds a
        /// new timer, stores it over any completed entry and starts its stopwatch.
        /// </summary>
        public IMetricTimer GetMetricTimer(IMetricDefinition definition, object identifier = null, params string[] additionalInformation)
        {
            if (!IsMetricsEnabled)
            {
                return NullMetricTimer;
            }

            // For definition name Load and identifier 42 the key is Load:42; a null identifier
            // gives just Load.
            var key = GetMetricEventKey(definition, identifier);

            if (metricEvents.TryGetValue(key, out var timer) && !timer.IsCompleted)
            {
                return timer;
            }

            var stopwatch = new Stopwatch();

            timer = metricTimerFactory.Create(this, providers, definition, stopwatch, additionalInformation);
            metricEvents[key] = timer;

            // Started only after the timer is created and stored, so factory and map work are not
            // part of the measured time.
            stopwatch.Start();

            return timer;
        }

        public IStopwatchMetric GetStopwatchMetric(string name, params object[] formatArgs)
        {
            return stopWatchMetricFactory.Create(logger, name, formatArgs);
        }

        public void Increment(IMetricCounterDefinition definition)
        {
            if (IsMetricsEnabled)
            {
                GetMetricCounter(definition).Increment();
            }
        }
        
        public void IncrementCounterBy(IMetricCounterDefinition definition, int count)
        {
            if (IsMetricsEnabled)
            {
                GetMetricCounter(definition).IncrementBy(count);
            }
        }

        public void IncrementCounterSuppressWrite(IMetricCounterDefinition definition, int count)
        {
            if (IsMetricsEnabled)
            {
                GetMetricCounter(definition).IncrementBySuppressWrite(count);
            }
        }
              

        /// <summary>
        /// Makes the same IncrementBy call as IncrementCounterBy.
        /// </summary>
        public void IncrementPerSecCounter(IMetricCounterDefinition definition, int count)
        {
            if (IsMetricsEnabled)
            {
                GetMetricCounter(definition).IncrementBy(count);
            }
        }

        public void LogCounterInstanceValue(IMetricCounterDefinition counterDefinition)
        {
            if (IsMetricsEnabled)
            {
                var counterValue = GetMetricCounter(counterDefinition).GetCurrentValue();
                LogCounterValue(counterDefinition, counterValue);
            }
        }

        /// <summary>
        /// Passes the value straight to providers whose CanLogCounters is set, without checking
        /// IsMetricsEnabled. A null provider list makes this a no-op.
        /// </summary>
        public void LogCounterValue(IMetricCounterDefinition definition, double value)
        {
            if (providers == null)
            {
                return;
            }
            foreach(var provider in providers.Where(p => p.CanLogCounters))
            {
                provider.LogCounter(definition, value);
            }
        }

        public void LogEvent(IMetricDefinition definition, double value, params string[] additionalInformation)
        {
            if (providers == null)
            {
                return;
            }
            foreach (var provider in providers.Where(p => p.CanLogEvents))
            {
                provider.LogEvent(definition, value, additionalInformation);
            }
        }

        public void LogMetricValue(IMetricDefinition definition, double value)
        {
            if (providers == null)
            {
                return;
            }

            // Unlike the counter and event methods, this sends the value to every provider with no
            // capability filter.
            foreach (var provider in providers)
            {
                provider.LogMetric(definition, value);
            }
        }

        /// <summary>
        /// Goes through GetMetricTimer, so pausing a key with no open timer first creates and
        /// starts a new timer, then pauses it.
        /// </summary>
        public IMetricTimer PauseMetric(IMetricDefinition metricDefinition, object identifier)
        {
            if (!IsMetricsEnabled)
            {
                return null;
            }

            var timer = GetMetricTimer(metricDefinition, identifier);
            if (timer == null)
            {
                return null;
            }

            timer.Pause();
            return timer;
        }

        /// <summary>
        /// Only takes the timer out of the map, without stopping or disposing it, so the caller
        /// then owns it. Returns null for a null definition or an unknown key.
        /// </summary>
        public IMetricTimer RemoveMetric(IMetricDefinition definition, object token)
        {
            if (definition == null)
            {
                return null;
            }
            if (metricEvents.TryRemove(GetMetricEventKey(definition, token), out var timer))
            {
                return timer;
            }

            return null;
        }

        /// <summary>
        /// As with PauseMetric, a key with no open timer gets a freshly started timer before
        /// Resume.
        /// </summary>
        public IMetricTimer ResumeMetric(IMetricDefinition metricDefinition, object identifier)
        {
            if (!IsMetricsEnabled)
            {
                return null;
            }

            var timer = GetMetricTimer(metricDefinition, identifier);
            if (timer == null)
            {
                return null;
            }

            timer.Resume();
            return timer;
        }

        public void SetCounterValue(IMetricCounterDefinition definition, int value)
        {
            if (IsMetricsEnabled)
            {
                GetMetricCounter(definition).SetValue(value);
            }
        }
        
        /// <summary>
        /// Removes the timer, appends any extra information, then stops and disposes it. If no
        /// timer is stored for the key, nothing else happens.
        /// </summary>
        public void StopMetric(IMetricDefinition metricDefinition, object identifier, params string[] additionalInformation)
        {
            if (!IsMetricsEnabled)
            {
                return;
            }

            var timer = RemoveMetric(metricDefinition, identifier);
            if (timer != null && additionalInformation != null)
            {
                // Copies the input so the stored array is never the caller's params array. For
                // example, existing [a] with input [b] becomes [a, b]; with no existing array the
                // result is the copy [b].
                var inputAdditionalInformation = additionalInformation.Select(a => a).ToArray();
                timer.AdditionalInformation = timer.AdditionalInformation?.Concat(inputAdditionalInformation).ToArray()
                                              ?? inputAdditionalInformation;
            }

            if (timer != null)
            {
                timer.Stop();
                timer.Dispose();
            }
        }

        /// <summary>
        /// Definitions with the same name share entries, so the identifier is what keeps separate
        /// timings of one metric apart.
        /// </summary>
        private static string GetMetricEventKey(IMetricDefinition definition, object identifier)
        {
            return identifier == null ? definition.Name : $"{definition.Name}:{identifier}";
        }

        private void InitialiseDefaultSettings()
        {
            configurationService.RegisterDefaultValue(
                PlatformResources.SettingsCategoryDiagnostics,
                PlatformResources.SettingsSubCategoryMetrics,
                "Enabled",
                false);

            configurationService.RegisterDefaultValue(
                PlatformResources.SettingsCategoryDiagnostics,
                PlatformResources.SettingsSubCategoryMetrics,
                "SystemMetricsEnabled",
                false);

            configurationService.RegisterDefaultValue(
                PlatformResources.SettingsCategoryDiagnostics,
                PlatformResources.SettingsSubCategoryMetrics,
                "MetricsTimerInterval",
                1000);
        }
    }
}
