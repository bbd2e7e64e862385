/*
 * Logs metrics through a session backed by a named database connection, and has the core wrapper
 * serve metrics on a network endpoint. The constructor registers Stop for shutdown, registers
 * defaults, reads the settings and subscribes to configuration saves. When enabled, it waits for
 * the wrapper's CoreInitialised event before calling Start. Start builds a run identifier,
 * resolves the connection string and endpoint, then creates or resets the session and begins
 * logging. Stop ends and drops the session, tears down metrics and increments idCount, so the next
 * run gets a new identifier and port. A save that changes any relevant setting stops the provider
 * and starts it again.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Reactive.Disposables;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Configuration;
using RENVINIX.Atlas.Api.Diagnostics;
using RENVINIX.Atlas.Api.Extensions;
using RENVINIX.Atlas.Api.Signals;
using RENVINIX.Atlas.Api.Status;
using RENVINIX.Atlas.Platform.Interfaces;
using RENVINIX.Atlas.Platform.Interfaces.Diagnostics;
using RENVINIX.Atlas.Platform.Interfaces.Initialisation;
using RENVINIX.Atlas.Platform.ObjectPool;
using RENVINIX.Atlas.Platform.Properties;
using MESL.SqlRace.Domain;

namespace RENVINIX.Atlas.Platform.Diagnostics.Providers
{
    /// <summary>
    /// Writes metrics content to SqlRace Metrics viewer.
    /// </summary>
    /// <seealso cref="IMetricsProvider" />
    internal sealed class SqlRaceMetricsProvider : DisposableBase, IMetricsProvider
    {
        private readonly IConfigurationService configurationService;
        private readonly IConnectionManager connectionManager;
        private readonly ILogger logger;
        private readonly IProcessInfoProvider processInfoProvider;
        private readonly IShutdownProcessRegistry shutdownProcessRegistry;
        private readonly ISignalBus signalBus;
        private readonly ISqlRaceCoreInitialiserWrapper sqlRaceCoreInitialiserWrapper;
        private readonly ISqlRaceMetricsSessionFactory sqlRaceSessionFactory;
        private readonly CompositeDisposable compositeDisposable = new CompositeDisposable();
        private readonly ITimeProvider timeProvider;
        private bool areMetricsEnabled;
        private bool areSqlRaceMetricsEnabled;
        private bool areSystemMetricsEnabled;
        /// <summary>
        /// Keeps the value from the last lookup that found a matching connection; a later lookup
        /// with no match leaves it unchanged.
        /// </summary>
        private string connectionString;

        /// <summary>
        /// Built as the short date of timeProvider.Now, the process id and idCount. For example,
        /// process 4120 on its first run gives "&lt;short date&gt;-4120-0".
        /// </summary>
        private string currentIdentifier;
        private bool disposed;
        /// <summary>
        /// Null until CreateSqlRaceEndpoint first builds it. The call to ConfigureMetrics that runs
        /// before it is rebuilt gets the previous value.
        /// </summary>
        private IPEndPoint endpoint;
        /// <summary>
        /// Incremented by every Stop that gets past its guard, and added to both the identifier and
        /// the port.
        /// </summary>
        private int idCount;
        /// <summary>
        /// Set only after StartLogging succeeds, and cleared by Stop. It decides whether a
        /// configuration change must stop the provider first.
        /// </summary>
        private bool isRunning;
        private string metricsDatabase;
        private string metricsIpAddress;
        private int metricsPort;

        /// <summary>
        /// Initializes a new instance of the <see cref="SqlRaceMetricsProvider"/> class.
        /// </summary>
        public SqlRaceMetricsProvider(ISqlRaceMetricsSessionFactory sqlRaceSessionFactory, IConfigurationService configurationService, ILogger logger, ITimeProvider timeProvider, IProcessInfoProvider processInfoProvider, IShutdownProcessRegistry shutdownProcessRegistry, ISignalBus signalBus, IConnectionManager connectionManager, ISqlRaceCoreInitialiserWrapper sqlRaceCoreInitialiserWrapper)
        {
            this.sqlRaceSessionFactory = sqlRaceSessionFactory;
            this.configurationService = configurationService;
            this.logger = logger;
            this.timeProvider = timeProvider;
            this.processInfoProvider = processInfoProvider;
            isRunning = false;
            this.signalBus = signalBus;
            this.connectionManager = connectionManager;
            this.sqlRaceCoreInitialiserWrapper = sqlRaceCoreInitialiserWrapper;
            this.shutdownProcessRegistry = shutdownProcessRegistry;

            // Lets the shutdown process end the metrics session. Dispose removes this
            // registration.
            this.shutdownProcessRegistry.Register(Identifier, Stop);

            InitialiseDefaultSettings();
            RefreshSettings();
            // Subscribed even when disabled, so turning metrics on later in saved settings starts
            // logging through HandleConfigurationSaved.
            this.configurationService.ConfigurationSaved += HandleConfigurationSaved;
            if (IsEnabled)
            {
                // Start is deferred until the core has initialized. If the provider is disabled at
                // construction, only a configuration save can start it.
                sqlRaceCoreInitialiserWrapper.CoreInitialised += (sender, args) => Start();
            }
        }

        /// <summary>
        /// Gets whether the provider can accept logging information.
        /// </summary>
        public bool CanLog => IsEnabled && MetricsSession != null && MetricsSession.IsEnabled && !disposed;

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
        public string Description => "Metrics provider for the SQL Race Metrics product.";

        /// <summary>
        /// Gets the unique identifier for the provider.
        /// </summary>
        public Guid Identifier => new Guid("17B97559-3F59-4344-ABBA-B82F56D9CF92");

        /// <summary>
        /// Gets whether the provider is enabled for logging.
        /// </summary>
        public bool IsEnabled => areMetricsEnabled && areSqlRaceMetricsEnabled;

        /// <summary>
        /// Gets the current metrics session.
        /// </summary>
        public ISqlRaceMetricsSession MetricsSession {get; private set;}

        /// <summary>
        /// Gets the name of the object.
        /// </summary>
        public string Name => "SQLRace Metrics provider";

        /// <summary>
        /// A counter with a null definition is ignored. The definition's own Units is used, unlike
        /// the "ms" of LogMetric.
        /// </summary>
        public void LogCounter(IMetricCounterDefinition definition, double value)
        {
            if (!CanLog)
            {
                return;
            }

            if (definition == null)
            {
                return;
            }

            MetricsSession.LogData(definition.Name, definition.Description, definition.Category, definition.Units, value);
        }

        public void LogEvent(IMetricDefinition definition, double value, params string[] additionalInformation)
        {
            if (!CanLog)
            {
                return;
            }

            if (definition == null || double.IsNaN(value))
            {
                return;
            }

            // The extra strings are joined into one bracketed text: {"a","b"} gives "[a,b]", and a
            // null or empty array gives an empty string.
            PooledStringBuilder pooledStringBuilder = PooledStringBuilder.GetInstance();
            System.Text.StringBuilder infoBuilder = pooledStringBuilder.Builder;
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

            double val;
            // Only NumberStyles.Float is allowed here. If the text fails to parse back, the method
            // returns before the pooled builder is converted.
            if (!double.TryParse(value.ToString(CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out val))
            {
                return;
            }

            MetricsSession.LogEvent(definition.Name, definition.Description, definition.Category, val, pooledStringBuilder.ToStringAndFree());
        }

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

            double val;
            if (double.TryParse(value.ToString(CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out val))
            {
                MetricsSession.LogData(definition.Name, definition.Description, definition.Category, "ms", val);
                // The event is logged only for event-enabled definitions, after the data point,
                // and carries the same bracketed text format as LogEvent.
                if (definition.EventEnabled)
                {
                    PooledStringBuilder pooledStringBuilder = PooledStringBuilder.GetInstance();
                    System.Text.StringBuilder infoBuilder = pooledStringBuilder.Builder;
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

                    MetricsSession.LogEvent(definition.Name, definition.Description, definition.Category, val, pooledStringBuilder.ToStringAndFree());
                }
            }
        }

        public void LogMetrics(IMetricDefinition definition, IEnumerable<KeyValuePair<System.Type, double>> measurements)
        {
            if (!CanLog)
            {
                return;
            }

            foreach (KeyValuePair<System.Type, double> measurement in measurements)
            {
                double value;
                if (!double.TryParse(measurement.Value.ToString(CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                {
                    continue;
                }

                // One series per measurement, named definition name + "_" + type name, always in
                // "ms". Values that fail the text round trip are skipped, not logged.
                MetricsSession.LogData(definition.Name + "_" + measurement.Key.Name, definition.Description, definition.Category, "ms", value);
            }
        }

        /// <summary>
        /// Called when the object is being disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only an explicit Dispose does the cleanup. Setting disposed first makes CanLog false
            // for any call during teardown.
            if (!disposing || disposed)
            {
                return;
            }

            disposed = true;

            // Does nothing unless a session is running and the provider is enabled.
            Stop();

            configurationService.ConfigurationSaved -= HandleConfigurationSaved;

            shutdownProcessRegistry.Unregister(Identifier);
            compositeDisposable.Dispose();
        }

        private void CreateSqlRaceEndpoint()
        {
            // Picks the first connection whose FriendlyName equals the configured database name.
            // The registered default name is empty.
            IReadOnlyList<IDatabaseConnection> connections = connectionManager.GetDatabaseConnections(true);
            IDatabaseConnection connection = connections.FirstOrDefault(x => x.FriendlyName == metricsDatabase);

            if (connection != null)
            {
                connectionString = connection.ConnectionString;
            }

            // No connection has ever matched, so Start will log that it cannot start.
            if (connectionString == null)
            {
                return;
            }

            try
            {
                // Initializes the core here if the CoreInitialised path has not already done so.
                if (!sqlRaceCoreInitialiserWrapper.IsInitialized)
                {
                    sqlRaceCoreInitialiserWrapper.Initialize();
                }

                // Turns metrics off on the current endpoint before the server is configured for
                // the new one.
                sqlRaceCoreInitialiserWrapper.ConfigureMetrics(false, false, endpoint, connectionString);

                IPAddress ipAddress;
                // An invalid address is logged and the endpoint is left as it was. Start still
                // goes on, because a connection string is set.
                if (!IPAddress.TryParse(metricsIpAddress, out ipAddress))
                {
                    logger.Error("Failed to create SQL Race metrics endpoint, the IP address is invalid: {0}", metricsIpAddress);
                    return;
                }

                // Offsetting by idCount gives each run its own port: with 12776 after one Stop,
                // the server listens on 12777.
                endpoint = new IPEndPoint(ipAddress, metricsPort + idCount);
                sqlRaceCoreInitialiserWrapper.ConfigureServer(true, connectionString, endpoint);
            }
            catch
            {
                // Any failure while configuring is only logged, and Start then goes on with the
                // connection string it has.
                logger.Error("SQL Race metrics provider failed to configure server for " + metricsIpAddress);
            }
        }

        /// <summary>
        /// Reads all six settings fresh on every save, then compares them with the current fields.
        /// </summary>
        private void HandleConfigurationSaved(object sender, EventArgs eventArgs)
        {
            string database;
            configurationService.TryGetStringValue(PlatformResources.SettingsCategoryDiagnostics, PlatformResources.SettingsSubCategoryMetrics, "SQLRaceMetricsDatabase", out database);

            bool enabled;
            configurationService.TryGetBooleanValue(PlatformResources.SettingsCategoryDiagnostics, PlatformResources.SettingsSubCategoryMetrics, "Enabled", out enabled);

            bool systemMetricsEnabled;
            configurationService.TryGetBooleanValue(PlatformResources.SettingsCategoryDiagnostics, PlatformResources.SettingsSubCategoryMetrics, "SystemMetricsEnabled", out systemMetricsEnabled);

            bool sqlRaceMetricsEnabled;
            configurationService.TryGetBooleanValue(PlatformResources.SettingsCategoryDiagnostics, PlatformResources.SettingsSubCategoryMetrics, "SQLRaceMetricsEnabled", out sqlRaceMetricsEnabled);

            string ipAddress;
            configurationService.TryGetStringValue(PlatformResources.SettingsCategoryDiagnostics, PlatformResources.SettingsSubCategoryMetrics, "SQLRaceIPAddress", out ipAddress);

            int port;
            configurationService.TryGetInt32Value(PlatformResources.SettingsCategoryDiagnostics, PlatformResources.SettingsSubCategoryMetrics, "SQLRaceMetricsPort", out port);

            // Any difference triggers a restart. For example, changing only the port from 12776 to
            // 12780 while running stops the session, stores the new values and starts again on
            // 12780 plus idCount.
            if (IsEnabled != (enabled && sqlRaceMetricsEnabled) || metricsDatabase != database || areSystemMetricsEnabled != systemMetricsEnabled || areSqlRaceMetricsEnabled != sqlRaceMetricsEnabled || metricsIpAddress != ipAddress || metricsPort != port)
            {
                if (isRunning)
                {
                    // Runs before the fields are overwritten because Stop checks IsEnabled. When a
                    // save turns metrics off, the old flags are still true, so the running session
                    // is still torn down.
                    Stop();
                }

                metricsDatabase = database;
                areMetricsEnabled = enabled;
                areSystemMetricsEnabled = systemMetricsEnabled;
                areSqlRaceMetricsEnabled = sqlRaceMetricsEnabled;
                metricsIpAddress = ipAddress;
                metricsPort = port;

                // A save that turns metrics off leaves the provider stopped.
                if (IsEnabled)
                {
                    Start();
                }
            }
        }

        private void InitialiseDefaultSettings()
        {
            configurationService.RegisterDefaultValue(PlatformResources.SettingsCategoryDiagnostics, PlatformResources.SettingsSubCategoryMetrics, "SQLRaceIPAddress", "127.0.0.1", false);
            configurationService.RegisterDefaultValue(PlatformResources.SettingsCategoryDiagnostics, PlatformResources.SettingsSubCategoryMetrics, "SQLRaceMetricsPort", 12776, false);
            configurationService.RegisterDefaultValue(PlatformResources.SettingsCategoryDiagnostics, PlatformResources.SettingsSubCategoryMetrics, "SQLRaceMetricsEnabled", false, false);
            configurationService.RegisterDefaultValue(PlatformResources.SettingsCategoryDiagnostics, PlatformResources.SettingsSubCategoryMetrics, "SQLRaceMetricsDatabase", string.Empty, false);
        }

        /// <summary>
        /// Used only by the constructor; later changes arrive through HandleConfigurationSaved.
        /// </summary>
        private void RefreshSettings()
        {
            configurationService.TryGetBooleanValue(PlatformResources.SettingsCategoryDiagnostics, PlatformResources.SettingsSubCategoryMetrics, "Enabled", out areMetricsEnabled);
            configurationService.TryGetBooleanValue(PlatformResources.SettingsCategoryDiagnostics, PlatformResources.SettingsSubCategoryMetrics, "SystemMetricsEnabled", out areSystemMetricsEnabled);
            configurationService.TryGetBooleanValue(PlatformResources.SettingsCategoryDiagnostics, PlatformResources.SettingsSubCategoryMetrics, "SQLRaceMetricsEnabled", out areSqlRaceMetricsEnabled);
            configurationService.TryGetStringValue(PlatformResources.SettingsCategoryDiagnostics, PlatformResources.SettingsSubCategoryMetrics, "SQLRaceMetricsDatabase", out metricsDatabase);
            configurationService.TryGetStringValue(PlatformResources.SettingsCategoryDiagnostics, PlatformResources.SettingsSubCategoryMetrics, "SQLRaceIPAddress", out metricsIpAddress);
            configurationService.TryGetInt32Value(PlatformResources.SettingsCategoryDiagnostics, PlatformResources.SettingsSubCategoryMetrics, "SQLRaceMetricsPort", out metricsPort);
        }

        private void Start()
        {
            currentIdentifier = timeProvider.Now.ToShortDateString() + "-" + processInfoProvider.GetCurrentProcessId() + "-" + idCount;
            CreateSqlRaceEndpoint();

            // Stays null only if no connection has ever matched the configured name.
            if (connectionString == null)
            {
                logger.Error(PlatformResources.StatusMessageMetricLoggingUnableToStart);
                return;
            }

            if (MetricsSession == null)
            {
                // Stop sets the session to null. The reset branch is therefore reached only when a
                // session is still held, such as after a Start whose StartLogging threw.
                MetricsSession = sqlRaceSessionFactory.Create(connectionString);
            }
            else
            {
                MetricsSession.ResetMetricsDatabase(connectionString);
            }

            try
            {
                MetricsSession.StartLogging(currentIdentifier);

                sqlRaceCoreInitialiserWrapper.ConfigureMetrics(true, false, endpoint, connectionString);

                // Not reached if StartLogging or ConfigureMetrics throws, so isRunning stays
                // false.
                isRunning = true;
            }
            catch (Exception ex)
            {
                logger.Error(PlatformResources.StatusMessageMetricLoggingUnableToStart, ex);
                // The failure is both logged and shown as an error status. The session object is
                // kept for the next Start to reset.
                signalBus.SendStatusMessage(PlatformResources.StatusMessageMetricLoggingUnableToStart, StatusMessageState.Error);
            }
        }

        private void Stop()
        {
            // Guards against a second teardown, and against teardown after metrics have been
            // turned off.
            if (!isRunning || !IsEnabled)
            {
                return;
            }

            if (MetricsSession != null)
            {
                MetricsSession.StopLogging(true);
                MetricsSession.Dispose();
                MetricsSession = null;
            }

            // Metrics are switched off on the current endpoint before the teardown.
            sqlRaceCoreInitialiserWrapper.ConfigureMetrics(false, false, endpoint, connectionString);

            sqlRaceCoreInitialiserWrapper.TeardownMetrics();

            // The next Start gets a new identifier suffix and the next port.
            idCount++;
            isRunning = false;
        }
    }
}
