/*
 * Forwards metric values and events to the OCS metrics library through its static MetricsLogger,
 * sent to an endpoint built from the configured IP address and port. The constructor decides once
 * whether the provider is enabled and builds that endpoint; an unparsable address disables the
 * provider. Counter, metric and multi-measurement calls initialise the logger with the endpoint
 * before sending data, while events are sent directly. Values are passed through an
 * invariant-culture format-and-parse step, and disposal stops the logger.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;

using RENVINIX.Atlas.Api.Configuration;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Core.System;
using RENVINIX.Atlas.Api.Diagnostics;
using RENVINIX.Atlas.Platform.Properties;
using PRIDETIX.OCS.Metrics;

namespace RENVINIX.Atlas.Platform.Diagnostics.RecordProviders
{
    internal sealed class OcsMetricRecordProvider : DisposableBase, IMetricRecordProvider
    {
        private const string DefaultMetricsIpAddress = @"127.0.0.1";
        private const int DefaultMetricsPort = 12775;
        private readonly IConfigurationService configurationService;
        private readonly bool isEnabled;
        private readonly IPEndPoint metricsEndPoint;

        public OcsMetricRecordProvider(IConfigurationService configurationService, ILogger logger)
        {
            this.configurationService = configurationService;

            InitialiseDefaultSettings();
            
            // Enablement uses only the general metrics switch; this provider has no switch of its
            // own, and the value is fixed for the object's lifetime.
            isEnabled = false;

            configurationService.TryGetBooleanValue(PlatformResources.SettingsCategoryDiagnostics,
                                                    PlatformResources.SettingsSubCategoryMetrics,
                                                    @"Enabled", out isEnabled);

            // A failed read falls back to the loopback address; a value that reads but does not
            // parse is handled below.
            if (!configurationService.TryGetStringValue(PlatformResources.SettingsCategoryDiagnostics,
                                                        PlatformResources.SettingsSubCategoryMetrics, @"IPAddress",
                                                        out var metricsIpAddress))
            {
                metricsIpAddress = DefaultMetricsIpAddress;
            }

            // The port is read with literal category names rather than the resource names used
            // elsewhere here, and falls back to the default port when the read fails.
            if (!configurationService.TryGetInt32Value(@"Diagnostics", @"Metrics", @"Port", out var metricsPort))
            {
                metricsPort = DefaultMetricsPort;
            }

            // An unparsable address disables the provider and leaves metricsEndPoint unset, so
            // none of the logging methods reach MetricsLogger.
            if (!IPAddress.TryParse(metricsIpAddress, out var address))
            {
                isEnabled = false;

                logger.Error(@"The ip address provided " + metricsIpAddress + @" is invalid");
            }
            else
            {
                metricsEndPoint = new IPEndPoint(address, metricsPort);
            }

            // Initialisation happens here only when enabled; the logging methods repeat it before
            // sending data.
            if (isEnabled)
            {
                InitializeMetrics();
            }
        }

        public bool CanLogCounters => true;

        public bool CanLogEvents => true;

        public string Description => @"Metrics provider for the OCS Metrics product.";

        public Guid Identifier => new Guid(@"F5C64ECA-444F-453E-B3D4-E1D5C1EEB67F");

        public string Name => @"OCS Metrics provider";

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

            // Counters are passed with the definition's own units, unlike LogMetric and
            // LogMetrics, which always send "ms".
            InitializeMetrics();
            // At the moment we have a 1:1 mapping of counters to metrics
            MetricsLogger.LogData(definition.Name, definition.Description, definition.Category, definition.Units, value);
        }

        public void LogEvent(IMetricDefinition definition, double value, params string[] additionalInformation)
        {
            if (!isEnabled)
            {
                return;
            }
            
            if (definition == null || double.IsNaN(value))
            {
                return;
            }

            // The value is formatted and parsed with the invariant culture on both sides, so the
            // decimal separator matches; NaN was already filtered out above, and the extra
            // information is not sent.
            if (double.TryParse(value.ToString(CultureInfo.InvariantCulture), NumberStyles.Any,
                                CultureInfo.InvariantCulture, out var number))
            {
                MetricsLogger.LogEvent(definition.Name, definition.Description, MetricEventType.ExecutionTime, number);
            }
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

            if (double.TryParse(value.ToString(CultureInfo.InvariantCulture), NumberStyles.Any,
                                CultureInfo.InvariantCulture, out var number))
            {
                // Always a time in this instance
                MetricsLogger.LogData(definition.Name, definition.Description, definition.Category, @"ms", number);
                // A metric is always sent as data, and additionally as an execution-time event
                // only when its definition enables events.
                if (definition.EventEnabled)
                {
                    MetricsLogger.LogEvent(definition.Name, definition.Description, MetricEventType.ExecutionTime,
                                           number);
                }
            }
        }

        public void LogMetrics(IMetricDefinition definition, IEnumerable<KeyValuePair<Type, double>> measurements)
        {
            if (!isEnabled)
            {
                return;
            }
            
            foreach (var measurement in measurements)
            {
                // Every measurement that parses is sent as its own data point, named from the
                // definition and key type with an underscore, e.g. "Render_Int32", in
                // milliseconds.
                if (double.TryParse(measurement.Value.ToString(CultureInfo.InvariantCulture), NumberStyles.Any,
                                    CultureInfo.InvariantCulture, out var number))
                {
                    InitializeMetrics();

                    MetricsLogger.LogData(definition.Name + @"_" + measurement.Key.Name, definition.Description,
                                          definition.Category, @"ms", number);
                }
            }
        }

        protected override void OnDisposeManagedResources()
        {
            // Called on disposal whether or not the logger was ever initialised, including when
            // the provider was disabled.
            MetricsLogger.StopLogging();
        }

        private void InitialiseDefaultSettings()
        {
            configurationService.RegisterDefaultValue(PlatformResources.SettingsCategoryDiagnostics,
                                                      PlatformResources.SettingsSubCategoryMetrics, @"IPAddress",
                                                      DefaultMetricsIpAddress, false);
            configurationService.RegisterDefaultValue(PlatformResources.SettingsCategoryDiagnostics,
                                                      PlatformResources.SettingsSubCategoryMetrics, @"Port",
                                                      DefaultMetricsPort, false);
        }

        private void InitializeMetrics()
        {
            MetricsLogger.Initialize(metricsEndPoint);
        }
    }
}
