/*
 * Sends diagnostics metrics to Application Insights through an ITelemetryClient, caching one
 * ITelemetryMetric per identifier built from category, name and units. The constructor registers a
 * default for the metrics-enabled setting and reads the enabled flags. It hooks a shutdown handler
 * only when both the setting and the client report enabled. LogCounter, LogMetric and LogMetrics
 * check CanLog and then pass to the private LogMetric, which fetches or creates the cached metric
 * and tracks the value. At application shutdown every cached metric is shut down and the client
 * flushed; disposal only flushes.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Configuration;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Core.System;
using RENVINIX.Atlas.Api.Diagnostics;
using RENVINIX.Atlas.Platform.Diagnostics.AppInsights;
using RENVINIX.Atlas.Platform.Diagnostics.Extensions;
using RENVINIX.Atlas.Platform.Properties;

namespace RENVINIX.Atlas.Platform.Diagnostics.RecordProviders
{
  internal sealed class AppInsightsMetricRecordProvider : DisposableBase, IMetricRecordProvider
  {
    private readonly IConfigurationService configurationService;
    private readonly ILogger logger;
    private readonly ITelemetryClient telemetryClient;
    /// <summary>
    /// Keyed by the text identifier built in the private LogMetric, so each distinct category, name
    /// and units combination maps to one telemetry metric shared by all callers.
    /// </summary>
    private readonly ConcurrentDictionary<string, ITelemetryMetric> metrics = new ConcurrentDictionary<string, ITelemetryMetric>();
    /// <summary>
    /// Read once in the constructor and only exposed through CanLogCounters; it does not gate any
    /// logging call in this class.
    /// </summary>
    private readonly bool arePerformanceMetricsEnabled;
    /// <summary>
    /// Not readonly because RefreshSettings assigns it through an out argument after construction.
    /// </summary>
    private bool areMetricsEnabled;

    public AppInsightsMetricRecordProvider(IConfigurationService configurationService, ILogger logger, ITelemetryClient telemetryClient, IShutdownProcessRegistry shutdownProcessRegistry)
    {
      this.configurationService = configurationService;
      this.telemetryClient = telemetryClient;
      this.logger = logger;

      configurationService.TryGetBooleanValue(
        PlatformResources.SettingsCategoryDiagnostics,
        PlatformResources.SettingsSubCategoryMetrics,
        PlatformResources.ConfigurationAppInsightsPerformanceMetricsEnabled,
        out arePerformanceMetricsEnabled);

      // Registers the default for the metrics-enabled setting, then reads the enabled flag that
      // IsEnabled depends on.
      this.InitialiseDefaultSettings();
      this.RefreshSettings();

      if (this.IsEnabled)
      {
        logger.Information("AppInsights metrics enabled");
        // The handler is registered only when enabled, so a disabled provider never shuts down
        // metrics on exit; a fresh Guid serves as the registration key.
        shutdownProcessRegistry.Register(Guid.NewGuid(), this.HandleApplicationShutdown);
      }
      else
      {
        logger.Information("AppInsights metrics disabled");
      }
    }

    /// <summary>
    /// Combines the setting, the telemetry client's own flag and the disposal state; each logging
    /// method checks it first and silently returns when false.
    /// </summary>
    public bool CanLog => this.IsEnabled && !IsDisposed;

    public bool CanLogCounters => this.arePerformanceMetricsEnabled;

    /// <summary>
    /// LogEvent always throws NotSupportedException, so this stays false to steer callers away from
    /// it.
    /// </summary>
    public bool CanLogEvents => false;

    public string Description => "Metrics provider which logs metrics to Application Insights.";

    public Guid Identifier => new Guid("286E5642-F98F-4A87-97A3-E2626EAB9D5D");

    private bool IsEnabled => this.areMetricsEnabled && this.telemetryClient.IsEnabled;

    public string Name => "Application Insights metrics provider";

    /// <summary>
    /// Adds a custom metric record to the app insights custom metrics section, which we group by category and name
    /// </summary>
    /// <param name="definition">Custom metric definition.</param>
    /// <param name="value">Value to log.</param>
    public void LogCounter(IMetricCounterDefinition definition, double value)
    {
      if (!this.CanLog)
      {
        return;
      }

      // Passing null as units overrides the "ms" default, so a counter named Hits in category Db
      // gets the identifier "Db:Hits ()".
      this.LogMetric(definition.Category, definition.Name, value, definition.Units, null);
    }

    public void LogEvent(IMetricDefinition definition, double value, params string[] additionalInformation)
    {
      throw new NotSupportedException();
    }

    public void LogMetric(IMetricDefinition definition, double value, params string[] additionalInformation)
    {
      if (!this.CanLog)
      {
        return;
      }

      // Units fall back to the "ms" default here, so category Db and name Query give the
      // identifier "Db:Query (ms)"; the dictionary is only attached when it has entries.
      Dictionary<string, string> additional = additionalInformation.ToDictionary();
      this.LogMetric(definition.Category, definition.Name, value, additionalInformation: additional);
    }

    public void LogMetrics(IMetricDefinition definition, IEnumerable<KeyValuePair<Type, double>> measurements)
    {
      if (!this.CanLog)
      {
        return;
      }

      foreach (KeyValuePair<Type, double> measurement in measurements)
      {
        // Each measurement becomes its own metric named after the definition and the measurement's
        // type, e.g. name Load and type Int32 give "Category:Load - Int32 (ms)".
        this.LogMetric(definition.Category, $"{definition.Name} - {measurement.Key.Name}", measurement.Value);
      }
    }

    protected override void OnDisposeManagedResources()
    {
      // Disposal flushes pending telemetry but does not shut down cached metrics; only the
      // shutdown handler does that.
      this.telemetryClient?.Flush();
    }

    private ITelemetryMetric GetMetric(string metricIdentifier)
    {
      // Under contention GetOrAdd may run the factory more than once, but only one created metric
      // is stored and returned to every caller.
      return this.metrics.GetOrAdd(metricIdentifier, s => this.telemetryClient.CreateMetric(metricIdentifier));
    }

    private void HandleApplicationShutdown()
    {
      try
      {
        // Enumerating a ConcurrentDictionary does not throw if metrics are added meanwhile, though
        // metrics added during the loop may be missed.
        foreach (KeyValuePair<string, ITelemetryMetric> kvp in this.metrics)
        {
          kvp.Value.Shutdown();
        }

        this.telemetryClient?.Flush();
      }
      catch (Exception ex)
      {
        // A failure stops shutdown of the remaining metrics and skips the flush; it is logged
        // rather than rethrown into the shutdown registry.
        this.logger.Error("AppInsightsMetricRecordProvider error on shutdown", ex);
      }
    }

    private void InitialiseDefaultSettings()
    {
      // Registers true as the default value for the metrics-enabled setting.
      this.configurationService.RegisterDefaultValue(
        PlatformResources.SettingsCategoryDiagnostics,
        PlatformResources.SettingsSubCategoryMetrics,
        PlatformResources.ConfigurationAppInsightsMetricsEnabled,
        true,
        false);
    }

    private void LogMetric(string category, string name, double value, string units = "ms", Dictionary<string, string> additionalInformation = null)
    {
      // Guards a null client; the public paths reach here only after CanLog, which already reads
      // the client's IsEnabled.
      if (this.telemetryClient == null)
      {
        return;
      }

      // Units are part of the key, so the same category and name logged in different units produce
      // separate metrics.
      var metricIdentifier = $"{category}:{name} ({units})";

      ITelemetryMetric metric = this.GetMetric(metricIdentifier);
      // Additional information is attached before the value is tracked, and only when there is at
      // least one entry.
      if (additionalInformation != null && additionalInformation.Count != 0)
      {
        metric.TrackAdditionalInformation(additionalInformation);
      }

      metric.TrackValue(value);
    }

    private void RefreshSettings()
    {
      this.configurationService.TryGetBooleanValue(
        PlatformResources.SettingsCategoryDiagnostics,
        PlatformResources.SettingsSubCategoryMetrics,
        "Enabled",
        out this.areMetricsEnabled);
    }
  }
}
