using System.Collections.Generic;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Configuration;
using RENVINIX.Atlas.Api.Diagnostics;
using RENVINIX.Atlas.Platform.ObjectPool;
using RENVINIX.Atlas.Platform.Properties;

namespace RENVINIX.Atlas.Platform.Diagnostics.Providers
{
    /// <summary>
    /// Writes metrics content to the application logger for debugging.
    /// </summary>
    internal sealed class LoggerMetricsProvider : DisposableBase, IMetricsProvider
    {
        private readonly IConfigurationService configurationService;
        private readonly ILogger logger;
        private bool disposed;
        private bool areLoggerMetricsEnabled;
        private bool areMetricsEnabled;

        /// <summary>
        /// Instantiates a new instance of the <see cref="LoggerMetricsProvider"/> class.
        /// </summary>
        public LoggerMetricsProvider(IConfigurationService configurationService, ILogger logger)
        {
            this.configurationService = configurationService;
            this.logger = logger;
            InitialiseDefaultSettings();
            RefreshSettings();
        }

        /// <summary>
        /// Gets whether the provider can accept logging information.
        /// </summary>
        public bool CanLog => IsEnabled && !disposed;

        /// <summary>
        /// Gets whether the provider can log counters.
        /// </summary>
        public bool CanLogCounters => false;

        /// <summary>
        /// Gets whether the provider can log events.
        /// </summary>
        public bool CanLogEvents => false;

        /// <summary>
        /// Gets the description of the provider.
        /// </summary>
        public string Description => "Provides debug output for metrics logging";

        /// <summary>
        /// Gets the unique identifier for the provider.
        /// </summary>
        public System.Guid Identifier => new System.Guid("D0EFB539-E5F9-4B00-8365-7AD398704235");

        /// <summary>
        /// Gets the name of the provider.
        /// </summary>
        public string Name => "Debug metrics provider";

        /// <summary>
        /// Both the shared "Enabled" switch and this provider's own "LoggerMetricsEnabled" switch
        /// must be on. These values are read once in the constructor and are not refreshed after
        /// that.
        /// </summary>
        private bool IsEnabled => areMetricsEnabled && areLoggerMetricsEnabled;

        /// <summary>
        /// Logs a single counter metric.
        /// </summary>
        public void LogCounter(IMetricCounterDefinition definition, double value)
        {
            // CanLogCounters is always false, so this method always returns at this point and
            // never writes anything.
            if (!CanLogCounters)
            {
                return;
            }

            logger.Debug("Metric counter result: ({0}.{1}) = {2}", definition.Category, definition.Name, value);
        }

        /// <summary>
        /// Event logging is not supported by this provider.
        /// </summary>
        public void LogEvent(IMetricDefinition definition, double value, params string[] additionalInformation)
        {
            // This always throws, because CanLogEvents is false. Callers are expected to check
            // CanLogEvents before they call this method.
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// Logs a single metric to the logger provider allowing for additional data to be appended at logging time.
        /// </summary>
        public void LogMetric(IMetricDefinition definition, double value, params string[] additionalInformation)
        {
            if (!CanLog)
            {
                return;
            }

            // The pooled builder goes back to the pool only through ToStringAndFree. Every path
            // after this line must reach that call.
            PooledStringBuilder pooledStringBuilder = PooledStringBuilder.GetInstance();
            System.Text.StringBuilder infoBuilder = pooledStringBuilder.Builder;
            // A null or empty array adds nothing to the output. For example, { "a", "b" } adds the
            // suffix "[a,b]".
            if (additionalInformation != null && additionalInformation.Length > 0)
            {
                infoBuilder.Append("[");
                for (int i = 0; i < additionalInformation.Length; i++)
                {
                    if (i > 0)
                    {
                        infoBuilder.Append(",");
                    }
                    infoBuilder.Append(additionalInformation[i]);
                }
                infoBuilder.Append("]");
            }

            logger.Debug("Metric result: ({0}.{1}) = {2}{3}", definition.Category, definition.Name, value, pooledStringBuilder.ToStringAndFree());
        }

        /// <summary>
        /// Logs a collection of metrics to the logger provider allowing for additional data to be appended at logging time.
        /// </summary>
        public void LogMetrics(IMetricDefinition definition, IEnumerable<KeyValuePair<System.Type, double>> measurements)
        {
            if (!CanLog)
            {
                return;
            }

            foreach (KeyValuePair<System.Type, double> measurement in measurements)
            {
                // Each line is labelled with the measurement's Type, not with the definition name.
                logger.Debug("Metric result: ({0}.{1}) = {2}", definition.Category, measurement.Key, measurement.Value);
            }
        }

        /// <summary>
        /// Called when the object is being disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // This method only sets the flag, and after that CanLog is false. There is nothing
            // else to release.
            if (!disposing || disposed)
            {
                return;
            }

            disposed = true;
        }

        private void InitialiseDefaultSettings()
        {
            // The default is off, so the logger output stays silent until the user turns it on.
            configurationService.RegisterDefaultValue(PlatformResources.SettingsCategoryDiagnostics, PlatformResources.SettingsSubCategoryMetrics, "LoggerMetricsEnabled", false, false);
        }

        private void RefreshSettings()
        {
            configurationService.TryGetBooleanValue(PlatformResources.SettingsCategoryDiagnostics, PlatformResources.SettingsSubCategoryMetrics, "Enabled", out areMetricsEnabled);
            // If a key cannot be read, the out parameter comes back false, so the provider stays
            // disabled.
            configurationService.TryGetBooleanValue(PlatformResources.SettingsCategoryDiagnostics, PlatformResources.SettingsSubCategoryMetrics, "LoggerMetricsEnabled", out areLoggerMetricsEnabled);
        }
    }
}
