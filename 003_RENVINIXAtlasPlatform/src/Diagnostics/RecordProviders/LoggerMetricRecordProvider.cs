/*
 * Sends metric results to the application logger at debug level instead of to a file or service.
 * Settings are read once in the constructor, after registering this provider's default, and
 * logging requires both the general metrics switch and the logger metrics switch. Single metrics
 * are written with their extra information as a bracketed suffix, and multi-measurement metrics as
 * one debug line per measurement. Nothing is held open, so disposal has nothing to release.
 */
using System;
using System.Collections.Generic;

using RENVINIX.Atlas.Api.Configuration;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Core.System;
using RENVINIX.Atlas.Api.Diagnostics;
using RENVINIX.Atlas.Platform.ObjectPool;
using RENVINIX.Atlas.Platform.Properties;

namespace RENVINIX.Atlas.Platform.Diagnostics.RecordProviders
{
    internal sealed class LoggerMetricRecordProvider : DisposableBase, IMetricRecordProvider
    {
        private readonly IConfigurationService configurationService;
        private readonly ILogger logger;
        private bool areLoggerMetricsEnabled;
        private bool areMetricsEnabled;

        public LoggerMetricRecordProvider(IConfigurationService configurationService, ILogger logger)
        {
            this.configurationService = configurationService;
            this.logger = logger;

            InitialiseDefaultSettings();

            // Settings are read only here and there is no configuration-saved handler, so a change
            // after construction is not seen by this provider.
            RefreshSettings();
        }

        public bool CanLog => IsEnabled && !IsDisposed;

        public bool CanLogCounters => false;

        public bool CanLogEvents => false;

        public string Description => @"Provides debug output for metrics logging";

        public Guid Identifier => new Guid(@"D0EFB539-E5F9-4B00-8365-7AD398704235");

        private bool IsEnabled => areMetricsEnabled && areLoggerMetricsEnabled;

        public string Name => @"Debug metrics provider";

        public void LogCounter(IMetricCounterDefinition definition, double value)
        {
            if (!CanLogCounters)
                return;

            logger.Debug(@"Metric counter result: ({0}.{1}) = {2}", definition.Category, definition.Name, value);
        }

        public void LogEvent(IMetricDefinition definition, double value, params string[] additionalInformation)
        {
            throw new NotSupportedException();
        }

        public void LogMetric(IMetricDefinition definition, double value, params string[] additionalInformation)
        {
            if (!CanLog)
                return;

            // The pooled builder is taken even when there is no extra information; the suffix is
            // then an empty string.
            var buffer = PooledStringBuilder.GetInstance();
            var builder = buffer.Builder;

            if (additionalInformation is {Length: > 0})
            {
                builder.Append('[');

                // Items are comma-joined with no separator before the first, e.g. "a","b" becomes
                // "[a,b]".
                for (var i = 0; i < additionalInformation.Length; i++)
                {
                    if (i > 0)
                    {
                        builder.Append(',');
                    }

                    builder.Append(additionalInformation[i]);
                }

                builder.Append(']');
            }

            // For category "Cat", name "Load", value 12.5 and extras "a","b" this logs "Metric
            // result: (Cat.Load) = 12.5[a,b]".
            logger.Debug(@"Metric result: ({0}.{1}) = {2}{3}", definition.Category, definition.Name, value,
                         buffer.ToStringAndFree());
        }

        public void LogMetrics(IMetricDefinition definition, IEnumerable<KeyValuePair<Type, double>> measurements)
        {
            if (!CanLog)
                return;

            foreach (var group in measurements)
            {
                // The key Type itself sits in the name slot, so the definition's own name does not
                // appear in these lines.
                logger.Debug(@"Metric result: ({0}.{1}) = {2}", definition.Category, group.Key, group.Value);
            }
        }

        /// <summary>
        /// The provider holds no files and no event subscriptions, so there is nothing to release.
        /// </summary>
        protected override void OnDisposeManagedResources()
        {
        }

        private void InitialiseDefaultSettings()
        {
            configurationService.RegisterDefaultValue(PlatformResources.SettingsCategoryDiagnostics,
                                                      PlatformResources.SettingsSubCategoryMetrics,
                                                      @"LoggerMetricsEnabled", false, false);
        }

        private void RefreshSettings()
        {
            configurationService.TryGetBooleanValue(PlatformResources.SettingsCategoryDiagnostics,
                                                    PlatformResources.SettingsSubCategoryMetrics,
                                                    @"Enabled", out areMetricsEnabled);
            configurationService.TryGetBooleanValue(PlatformResources.SettingsCategoryDiagnostics,
                                                    PlatformResources.SettingsSubCategoryMetrics,
                                                    @"LoggerMetricsEnabled", out areLoggerMetricsEnabled);
        }
    }
}
