/*
 * Sends counters, metric values and events to the static MetricsLogger at a network endpoint built
 * from configuration. The constructor registers defaults for the address and port, then reads the
 * shared "Enabled" flag, the address and the port. If the address does not parse, the provider
 * turns itself off; otherwise it builds the endpoint and, when enabled, initializes the logger.
 * The enabled flag is read only once, in the constructor, so later configuration changes do not
 * affect an existing instance. Every logging method returns at once when disabled, and disposal
 * stops the logger.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Configuration;
using RENVINIX.Atlas.Api.Diagnostics;
using RENVINIX.Atlas.Platform.Properties;
using PRIDETIX.OCS.Metrics;

namespace RENVINIX.Atlas.Platform.Diagnostics.Providers
{
    /// <summary>
    /// Writes metrics content to OCS Metrics viewer.
    /// </summary>
    /// <seealso cref="IMetricsProvider" />
    internal sealed class OcsMetricsProvider : DisposableBase, IMetricsProvider
    {
        /// <summary>
        /// Used when no port can be read, and also registered as the configured default.
        /// </summary>
        private const int DefaultMetricsPort = 12775;
        private const string DefaultMetricsIpAddress = "127.0.0.1";
        private readonly IConfigurationService configurationService;
        /// <summary>
        /// Set only in the constructor and checked first by every logging method.
        /// </summary>
        private readonly bool isEnabled;
        /// <summary>
        /// Stays null when the address does not parse, but isEnabled is then false, so no logging
        /// method reaches MetricsLogger.Initialize with a null endpoint.
        /// </summary>
        private readonly IPEndPoint metricsEndPoint;
        private bool disposed;

        /// <summary>
        /// Initializes a new instance of the <see cref="OcsMetricsProvider"/> class.
        /// </summary>
        public OcsMetricsProvider(IConfigurationService configurationService, ILogger logger)
        {
            this.configurationService = configurationService;

            InitialiseDefaultSettings();

            isEnabled = false;
            // No provider-specific switch is read here, so the shared Diagnostics/Metrics
            // "Enabled" setting alone turns this provider on.
            configurationService.TryGetBooleanValue(PlatformResources.SettingsCategoryDiagnostics, PlatformResources.SettingsSubCategoryMetrics, "Enabled", out isEnabled);

            string ipAddress;
            if (!configurationService.TryGetStringValue(PlatformResources.SettingsCategoryDiagnostics, PlatformResources.SettingsSubCategoryMetrics, "IPAddress", out ipAddress))
            {
                ipAddress = DefaultMetricsIpAddress;
            }

            int port;
            // Falls back to 12775 when the read fails.
            if (!configurationService.TryGetInt32Value("Diagnostics", "Metrics", "Port", out port))
            {
                port = DefaultMetricsPort;
            }

            IPAddress address;
            if (!IPAddress.TryParse(ipAddress, out address))
            {
                isEnabled = false;
                logger.Error(string.Format("The ip address provided {0} is invalid", ipAddress));
            }
            else
            {
                metricsEndPoint = new IPEndPoint(address, port);
            }

            if (isEnabled)
            {
                // Reached only with a parsed endpoint, because an invalid address has already
                // cleared isEnabled.
                InitializeMetrics();
            }
        }

        /// <summary>
        /// Gets whether the provider can log counters.
        /// </summary>
        public bool CanLogCounters => true;

        /// <summary>
        /// Gets whether the provider can log events.
        /// </summary>
        public bool CanLogEvents => true;

        /// <summary>
        /// Gets the description of the provider.
        /// </summary>
        public string Description => "Metrics provider for the OCS Metrics product.";

        /// <summary>
        /// Gets the unique identifier for the provider.
        /// </summary>
        public Guid Identifier => new Guid("F5C64ECA-444F-453E-B3D4-E1D5C1EEB67F");

        /// <summary>
        /// Gets the name of the object.
        /// </summary>
        public string Name => "OCS Metrics provider";

        /// <summary>
        /// Counters are written with the definition's own Units, whereas LogMetric and LogMetrics
        /// always send "ms".
        /// </summary>
        public void LogCounter(IMetricCounterDefinition definition, double value)
        {
            if (!isEnabled)
            {
                return;
            }

            if (definition == null)
            {
                return;
            }

            // The logger is initialized again with the same endpoint before each counter write.
            InitializeMetrics();
            MetricsLogger.LogData(definition.Name, definition.Description, definition.Category, definition.Units, value);
        }

        public void LogEvent(IMetricDefinition definition, double value, params string[] additionalInformation)
        {
            if (!isEnabled)
            {
                return;
            }

            // NaN is dropped before the text round trip, so it never reaches the event call.
            if (definition == null || double.IsNaN(value))
            {
                return;
            }

            double val;
            // The text is read back in the invariant culture it was written in.
            if (!double.TryParse(value.ToString(CultureInfo.InvariantCulture), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out val))
            {
                return;
            }

            // Every event is sent as MetricEventType.Error whatever the value, and
            // additionalInformation is not passed on.
            MetricsLogger.LogEvent(definition.Name, definition.Description, MetricEventType.Error, val);
        }

        public void LogMetric(IMetricDefinition definition, double value, params string[] additionalInformation)
        {
            if (!isEnabled)
            {
                return;
            }

            if (definition == null || double.IsNaN(value))
            {
                return;
            }

            InitializeMetrics();

            double val;
            // If the text fails to parse back, neither the data point nor the event is sent.
            if (double.TryParse(value.ToString(CultureInfo.InvariantCulture), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out val))
            {
                MetricsLogger.LogData(definition.Name, definition.Description, definition.Category, "ms", val);

                // The event is sent after the data point, and only when the definition has events
                // enabled.
                if (definition.EventEnabled)
                {
                    MetricsLogger.LogEvent(definition.Name, definition.Description, MetricEventType.Error, val);
                }
            }
        }

        public void LogMetrics(IMetricDefinition definition, IEnumerable<KeyValuePair<System.Type, double>> measurements)
        {
            if (!isEnabled)
            {
                return;
            }

            foreach (KeyValuePair<System.Type, double> measurement in measurements)
            {
                double value;
                if (!double.TryParse(measurement.Value.ToString(CultureInfo.InvariantCulture), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out value))
                {
                    continue;
                }

                InitializeMetrics();

                // Each measurement becomes its own series, named from the definition and the type.
                // For example, definition "Render" with key type ListView gives "Render_ListView".
                MetricsLogger.LogData(definition.Name + "_" + measurement.Key.Name, definition.Description, definition.Category, "ms", value);
            }
        }

        /// <summary>
        /// Called when the object is being disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            if (disposing)
            {
                // MetricsLogger is stopped only on an explicit Dispose, not on the finalizer path,
                // but disposed is set in both cases.
                MetricsLogger.StopLogging();
            }

            disposed = true;
        }

        private void InitialiseDefaultSettings()
        {
            // Registers the same values that the constructor uses as fallbacks.
            configurationService.RegisterDefaultValue(PlatformResources.SettingsCategoryDiagnostics, PlatformResources.SettingsSubCategoryMetrics, "IPAddress", DefaultMetricsIpAddress, false);
            configurationService.RegisterDefaultValue(PlatformResources.SettingsCategoryDiagnostics, PlatformResources.SettingsSubCategoryMetrics, "Port", DefaultMetricsPort, false);
        }

        private void InitializeMetrics()
        {
            MetricsLogger.Initialize(metricsEndPoint);
        }
    }
}
