/*
 * Records diagnostics metrics into a SQL Race metrics session and configures the SQL Race core to
 * serve them on a network endpoint. Settings come from the Diagnostics/Metrics configuration at
 * construction and again on every configuration save. Any change stops a running session and
 * starts a new one if the provider is still enabled. Start resolves a connection string from the
 * named database connection, sets up the endpoint, creates or resets the session and begins
 * logging. Stop undoes this and increments idCount, so the next run uses a new port offset and id
 * suffix. Every Log method returns silently unless CanLog holds.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Reactive.Disposables;
using System.Text;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Configuration;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Core.System;
using RENVINIX.Atlas.Api.Diagnostics;
using RENVINIX.Atlas.Api.Extensions;
using RENVINIX.Atlas.Api.Status;
using RENVINIX.Atlas.Platform.Interfaces;
using RENVINIX.Atlas.Platform.Interfaces.Diagnostics;
using RENVINIX.Atlas.Platform.Interfaces.Initialisation;
using RENVINIX.Atlas.Platform.ObjectPool;
using RENVINIX.Atlas.Platform.Properties;
using MESL.SqlRace.Domain;
#pragma warning disable S3881

namespace RENVINIX.Atlas.Platform.Diagnostics.RecordProviders
{
    internal sealed class SqlRaceMetricRecordProvider : DisposableBase, IMetricRecordProvider
    {
        private readonly IConfigurationService configurationService;
        private readonly IConnectionManager connectionManager;
        private readonly ILogger logger;
        private readonly CompositeDisposable compositeDisposable = new();
        private readonly ISystemProcessService processInfoProvider;
        private readonly IShutdownProcessRegistry shutdownProcessRegistry;
        private readonly ISignalBus signalBus;
        private readonly ISqlRaceCoreAdapter sqlRaceCoreAdapter;
        private readonly ISqlRaceMetricsSessionFactory sqlRaceSessionFactory;
        private readonly ITimeProvider timeProvider;
        private bool areMetricsEnabled;
        private bool areSqlRaceMetricsEnabled;
        private bool areSystemMetricsEnabled;
        /// <summary>
        /// This is overwritten only when a connection with the configured friendly name is found.
        /// Otherwise it keeps the value from an earlier run, and it stays null until one is found.
        /// </summary>
        private string connectionString;
        /// <summary>
        /// Null until CreateSqlRaceEndpoint parses a valid IP address. It is passed to
        /// ConfigureMetrics even before then.
        /// </summary>
        private IPEndPoint endpoint;
        /// <summary>
        /// Counts completed Stops. It offsets the endpoint port and suffixes the session id. For
        /// example, with port 12776, the third run (idCount 2) listens on 12778.
        /// </summary>
        private int idCount;
        /// <summary>
        /// Set true only when StartLogging and ConfigureMetrics both succeed. Stop does nothing
        /// while it is false.
        /// </summary>
        private bool isRunning;
        private string metricsDatabase;
        private string metricsIpAddress;
        private int metricsPort;

        public SqlRaceMetricRecordProvider(ISqlRaceMetricsSessionFactory sqlRaceSessionFactory, IConfigurationService configurationService, ILogger logger,
                                           ITimeProvider timeProvider, ISystemProcessService processInfoProvider, IShutdownProcessRegistry shutdownProcessRegistry,
                                           ISignalBus signalBus, IConnectionManager connectionManager, ISqlRaceCoreAdapter sqlRaceCoreAdapter)
        {
            this.sqlRaceSessionFactory = sqlRaceSessionFactory;
            this.configurationService = configurationService;
            this.logger = logger;
            this.timeProvider = timeProvider;
            this.processInfoProvider = processInfoProvider;
            isRunning = false;

            this.signalBus = signalBus;
            this.connectionManager = connectionManager;
            this.sqlRaceCoreAdapter = sqlRaceCoreAdapter;

            this.shutdownProcessRegistry = shutdownProcessRegistry;
            // Stop is registered under Identifier, and OnDisposeManagedResources unregisters it
            // with the same key.
            this.shutdownProcessRegistry.Register(Identifier, Stop);

            // Defaults are registered before RefreshSettings reads the values, so the SQL Race
            // keys resolve to those defaults when nothing is saved.
            InitialiseDefaultSettings();
            RefreshSettings();

            this.configurationService.ConfigurationSaved += HandleConfigurationSaved;

            // Starting is deferred until the SQL Race core reports initialisation. If the provider
            // is disabled now, only a later configuration save can start it.
            if (IsEnabled)
            {
                sqlRaceCoreAdapter.CoreInitialised += (_, _) => Start();
            }
        }

        /// <summary>
        ///     Gets a value indicating whether this instance can log.
        /// </summary>
        public bool CanLog
        {
            // Requires both enable flags, a live session that reports itself enabled, and an
            // undisposed instance. The session is null before Start succeeds and after Stop.
            get { return IsEnabled && MetricsSession != null && MetricsSession.IsEnabled && !IsDisposed; }
        }

        public bool CanLogCounters
        {
            get { return true; }
        }

        public bool CanLogEvents
        {
            get { return true; }
        }

        /// <summary>
        ///     Gets the description.
        /// </summary>
        /// <value>The description.</value>
        public string Description
        {
            get { return "Metrics provider for the SQL Race Metrics product."; }
        }

        public Guid Identifier
        {
            // A new Guid is built on each access, but it always has the same value, so registry
            // register and unregister calls match.
            get { return new Guid("17B97559-3F59-4344-ABBA-B82F56D9CF92"); }
        }

        public bool IsEnabled
        {
            // SystemMetricsEnabled plays no part here. Both the general "Enabled" flag and
            // "SQLRaceMetricsEnabled" must be true.
            get { return areMetricsEnabled && areSqlRaceMetricsEnabled; }
        }

        /// <summary>
        /// Created by the session factory on the first Start and set back to null by Stop.
        /// </summary>
        public ISqlRaceMetricsSession MetricsSession { get; private set; }

        /// <summary>
        ///     Gets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name
        {
            get { return "SQLRace Metrics provider"; }
        }

        #region IMetricRecordProvider

        public void LogCounter(IMetricCounterDefinition definition, double value)
        {
            if (!CanLog)
            {
                return;
            }

            // Checked after CanLog, so a null definition is ignored silently rather than throwing.
            if (definition == null)
            {
                return;
            }

            MetricsSession.LogData(definition.Name, definition.Description, definition.Category, definition.Units, value);
        }

        /// <summary>
        ///     Logs the event.
        /// </summary>
        /// <param name="definition">The <see cref="IMetricDefinition" /> instance.</param>
        /// <param name="value">The value to log.</param>
        /// <param name="additionalInformation">The additional information.</param>
        public void LogEvent(IMetricDefinition definition, double value, params string[] additionalInformation)
        {
            if (!CanLog)
            {
                return;
            }

            // NaN values are dropped before anything is built or sent.
            if (definition == null || double.IsNaN(value))
            {
                return;
            }


            // The builder comes from a pool, and ToStringAndFree returns it when the event is
            // logged.
            PooledStringBuilder pooledStringBuilder = PooledStringBuilder.GetInstance();
            StringBuilder stringBuilder = pooledStringBuilder.Builder;
            // With no additional information the text stays empty. With values "a" and "b" it
            // becomes "[a,b]".
            if (additionalInformation != null && additionalInformation.Length > 0)
            {
                stringBuilder.Append('[');

                for (int i = 0; i < additionalInformation.Length; i++)
                {
                    if (i > 0)
                    {
                        stringBuilder.Append(',');
                    }

                    stringBuilder.Append(additionalInformation[i]);
                }

                stringBuilder.Append(']');
            }

            // The value goes through an invariant-culture string and back, and the event is sent
            // only if that parse succeeds.
            if (double.TryParse(value.ToString(CultureInfo.InvariantCulture), NumberStyles.Any, CultureInfo.InvariantCulture, out double parsedValue))
            {
                MetricsSession.LogEvent(definition.Name, definition.Description, definition.Category, parsedValue, pooledStringBuilder.ToStringAndFree());
            }
        }

        /// <summary>
        ///     Logs the metric.
        /// </summary>
        /// <param name="definition">The <see cref="IMetricDefinition" /> instance.</param>
        /// <param name="value">The value to log.</param>
        /// <param name="additionalInformation">The additional information.</param>
        public void LogMetric(IMetricDefinition definition, double value, params string[] additionalInformation)
        {
            if (!CanLog)
            {
                return;
            }

            if (definition == null || double.IsNaN(value))
            {
                return;
            }

            // Uses the same invariant-culture round trip as LogEvent. A value that fails to parse
            // logs neither data nor event.
            if (!double.TryParse(value.ToString(CultureInfo.InvariantCulture), NumberStyles.Any, CultureInfo.InvariantCulture, out double parsedValue))
            {
                return;
            }

            // Metrics are always recorded with the unit "ms", unlike counters, which carry their
            // definition's own units.
            MetricsSession.LogData(definition.Name, definition.Description, definition.Category, "ms", parsedValue);

            // The event gets the original value and re-runs the CanLog, null and NaN checks
            // itself.
            if (definition.EventEnabled)
            {
                LogEvent(definition, value, additionalInformation);
            }
        }

        public void LogMetrics(IMetricDefinition definition, IEnumerable<KeyValuePair<Type, double>> measurements)
        {
            if (!CanLog)
            {
                return;
            }


            foreach (KeyValuePair<Type, double> measurement in measurements)
            {
                if (double.TryParse(measurement.Value.ToString(CultureInfo.InvariantCulture), NumberStyles.Any, CultureInfo.InvariantCulture, out double parsedValue))
                {
                    // Each measurement becomes a separate series named after the definition and
                    // the measured type. For example, definition "Render" with type Foo gives
                    // "Render_Foo".
                    MetricsSession.LogData(definition.Name + "_" + measurement.Key.Name, definition.Description, definition.Category, "ms", parsedValue);
                }
            }
        }

        #endregion

        protected override void OnDisposeManagedResources()
        {
            // Stop runs first, while the session, settings and endpoint are still in place, so
            // logging is stopped and torn down before the handlers are detached.
            Stop();
            configurationService.ConfigurationSaved -= HandleConfigurationSaved;
            shutdownProcessRegistry.Unregister(Identifier);
            compositeDisposable.Dispose();
        }


        private void CreateSqlRaceEndpoint()
        {
            // Matches on friendly name among the connections returned by
            // GetDatabaseConnections(true). If there is no match, the earlier connection string is
            // kept.
            IDatabaseConnection connection = connectionManager.GetDatabaseConnections(true).FirstOrDefault(x => x.FriendlyName == metricsDatabase);
            if (connection != null)
            {
                connectionString = connection.ConnectionString;
            }

            // With no connection string, nothing is configured and Start reports that it cannot
            // start.
            if (connectionString == null)
            {
                return;
            }


            try
            {
                // The core is initialised on demand, so this works even if CoreInitialised has not
                // fired yet.
                if (!sqlRaceCoreAdapter.IsInitialized)
                {
                    sqlRaceCoreAdapter.Initialize();
                }

                // Metrics publishing is switched off first, using whatever endpoint the previous
                // run left, which may be null.
                sqlRaceCoreAdapter.ConfigureMetrics(false, false, endpoint, connectionString);

                // On an invalid address the endpoint is not replaced and the server is not
                // configured. Start still goes on, because a connection string exists.
                if (!IPAddress.TryParse(metricsIpAddress, out IPAddress ipAddress))
                {
                    logger.Error("Failed to create SQL Race metrics endpoint, the IP address is invalid: {0}", metricsIpAddress);
                    return;
                }

                // The port offset by idCount gives each restart within the process its own port.
                endpoint = new IPEndPoint(ipAddress, metricsPort + idCount);

                sqlRaceCoreAdapter.ConfigureServer(true, endpoint);
            }
            catch
            {
                // Any failure here is logged and swallowed. Start then continues with whatever
                // endpoint it has.
                logger.Error("SQL Race metrics provider failed to configure server for " + metricsIpAddress);
            }
        }

        private void HandleConfigurationSaved(object sender, EventArgs eventArgs)
        {
            // New values are read into locals so they can be compared with the current fields
            // before anything is changed.
            configurationService.TryGetStringValue(PlatformResources.SettingsCategoryDiagnostics, PlatformResources.SettingsSubCategoryMetrics,
                                                   "SQLRaceMetricsDatabase", out string metricsDatabase);
            configurationService.TryGetBooleanValue(PlatformResources.SettingsCategoryDiagnostics, PlatformResources.SettingsSubCategoryMetrics,
                                                    "Enabled", out bool areMetricsEnabled);
            configurationService.TryGetBooleanValue(PlatformResources.SettingsCategoryDiagnostics, PlatformResources.SettingsSubCategoryMetrics,
                                                    "SystemMetricsEnabled", out bool areSystemMetricsEnabled);
            configurationService.TryGetBooleanValue(PlatformResources.SettingsCategoryDiagnostics, PlatformResources.SettingsSubCategoryMetrics,
                                                    "SQLRaceMetricsEnabled", out bool areSqlRaceMetricsEnabled);
            configurationService.TryGetStringValue(PlatformResources.SettingsCategoryDiagnostics, PlatformResources.SettingsSubCategoryMetrics,
                                                   "SQLRaceIPAddress", out string metricsIpAddress);
            configurationService.TryGetInt32Value(PlatformResources.SettingsCategoryDiagnostics, PlatformResources.SettingsSubCategoryMetrics,
                                                  "SQLRaceMetricsPort", out int metricsPort);

            // A restart happens only if at least one setting differs. Saves that change other
            // configuration leave a running session alone.
            if (IsEnabled != (areMetricsEnabled && areSqlRaceMetricsEnabled) ||
                this.metricsDatabase != metricsDatabase ||
                this.areSystemMetricsEnabled != areSystemMetricsEnabled ||
                this.areSqlRaceMetricsEnabled != areSqlRaceMetricsEnabled ||
                this.metricsIpAddress != metricsIpAddress ||
                this.metricsPort != metricsPort)
            {
                // Stop runs before the fields are updated, so its IsEnabled check still sees the
                // old settings and can tear down a session that is being disabled.
                if (isRunning)
                {
                    Stop();
                }

                this.metricsDatabase = metricsDatabase;
                this.areMetricsEnabled = areMetricsEnabled;
                this.areSystemMetricsEnabled = areSystemMetricsEnabled;
                this.areSqlRaceMetricsEnabled = areSqlRaceMetricsEnabled;
                this.metricsIpAddress = metricsIpAddress;
                this.metricsPort = metricsPort;

                // Evaluated with the new values. A session disabled by this save stays stopped.
                if (IsEnabled)
                {
                    Start();
                }
            }
        }

        private void InitialiseDefaultSettings()
        {
            // Defaults are the loopback address, port 12776, SQL Race metrics off, and an empty
            // database name. An empty name matches only a connection whose friendly name is empty.
            configurationService.RegisterDefaultValue(PlatformResources.SettingsCategoryDiagnostics, PlatformResources.SettingsSubCategoryMetrics,
                                                      "SQLRaceIPAddress", "127.0.0.1", false);
            configurationService.RegisterDefaultValue(PlatformResources.SettingsCategoryDiagnostics, PlatformResources.SettingsSubCategoryMetrics,
                                                      "SQLRaceMetricsPort", 12776, false);
            configurationService.RegisterDefaultValue(PlatformResources.SettingsCategoryDiagnostics, PlatformResources.SettingsSubCategoryMetrics,
                                                      "SQLRaceMetricsEnabled", false, false);
            configurationService.RegisterDefaultValue(PlatformResources.SettingsCategoryDiagnostics, PlatformResources.SettingsSubCategoryMetrics,
                                                      "SQLRaceMetricsDatabase", string.Empty, false);
        }

        private void RefreshSettings()
        {
            // These writes go straight into the fields. The constructor calls this once, and later
            // changes go through HandleConfigurationSaved.
            configurationService.TryGetBooleanValue(PlatformResources.SettingsCategoryDiagnostics, PlatformResources.SettingsSubCategoryMetrics,
                                                    "Enabled", out areMetricsEnabled);
            configurationService.TryGetBooleanValue(PlatformResources.SettingsCategoryDiagnostics, PlatformResources.SettingsSubCategoryMetrics,
                                                    "SystemMetricsEnabled", out areSystemMetricsEnabled);
            configurationService.TryGetBooleanValue(PlatformResources.SettingsCategoryDiagnostics, PlatformResources.SettingsSubCategoryMetrics,
                                                    "SQLRaceMetricsEnabled", out areSqlRaceMetricsEnabled);
            configurationService.TryGetStringValue(PlatformResources.SettingsCategoryDiagnostics, PlatformResources.SettingsSubCategoryMetrics,
                                                   "SQLRaceMetricsDatabase", out metricsDatabase);
            configurationService.TryGetStringValue(PlatformResources.SettingsCategoryDiagnostics, PlatformResources.SettingsSubCategoryMetrics,
                                                   "SQLRaceIPAddress", out metricsIpAddress);
            configurationService.TryGetInt32Value(PlatformResources.SettingsCategoryDiagnostics, PlatformResources.SettingsSubCategoryMetrics,
                                                  "SQLRaceMetricsPort", out metricsPort);
        }

        private void Start()
        {
            // The id joins the current short date string, the process id and idCount with hyphens.
            // For example, process 4242 on its second run ends in "-4242-1". The date format
            // follows the current culture.
            string userFriendlyId = timeProvider.Now.ToShortDateString() + "-" + processInfoProvider.GetCurrentProcessId() + "-" + idCount;

            CreateSqlRaceEndpoint();

            // This is the only early exit. isRunning stays false, so a later Stop does nothing.
            if (connectionString == null)
            {
                logger.Error(PlatformResources.StatusMessageMetricLoggingUnableToStart);
                return;
            }

            // Stop sets the session to null, so the reset branch runs only when Start is called
            // again without a Stop in between. That happens when both CoreInitialised and a
            // configuration save start it.
            if (MetricsSession == null)
            {
                MetricsSession = sqlRaceSessionFactory.Create(connectionString);
            }
            else
            {
                MetricsSession.ResetMetricsDatabase(connectionString);
            }

            try
            {
                MetricsSession.StartLogging(userFriendlyId);

                // Publishing is switched on only after the session has started logging.
                sqlRaceCoreAdapter.ConfigureMetrics(true, false, endpoint, connectionString);

                // If StartLogging or ConfigureMetrics throws, this line is skipped. The session
                // stays assigned but isRunning stays false.
                isRunning = true;
            }
            catch (Exception exception)
            {
                // The failure is both logged and shown to the user as an error status message.
                logger.Error(PlatformResources.StatusMessageMetricLoggingUnableToStart, exception);
                signalBus.SendStatusMessage(PlatformResources.StatusMessageMetricLoggingUnableToStart, StatusMessageState.Error);
            }
        }

        private void Stop()
        {
            // Stop also returns when the provider is currently disabled. This is why
            // HandleConfigurationSaved calls it before storing the new flags.
            if (!isRunning || !IsEnabled)
            {
                return;
            }

            if (MetricsSession != null)
            {
                // The buffered data is stopped, then the session is disposed and cleared, so the
                // next Start creates a fresh one through the factory.
                MetricsSession.StopLogging(true);
                MetricsSession.Dispose();
                MetricsSession = null;
            }

            // Publishing is switched off before the core's metrics are torn down, using the same
            // endpoint and connection string as Start.
            sqlRaceCoreAdapter.ConfigureMetrics(false, false, endpoint, connectionString);
            sqlRaceCoreAdapter.TeardownMetrics();

            // The increment moves the next run to the next port and id suffix. For example, port
            // 12776 becomes 12777 after the first Stop.
            idCount++;
            isRunning = false;
        }
    }
}
