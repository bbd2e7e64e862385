/*
 * Keeps an in-memory map from instance GUID to service data source, mirrored in configuration as
 * one JSON setting per instance. Initialise loads every instance that can be read back from
 * configuration. It then starts a background loop that refreshes the connection state of checked
 * data sources every ten seconds, or sooner when statusCheckSignal is set. AddOrUpdate and Remove
 * write and save configuration first, then change the map under lockObj, and raise
 * ConnectionAdded, ConnectionModified or ConnectionRemoved. Disposal cancels the loop through the
 * shared cancellationTokenSource and wakes it so it exits without waiting out the interval.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using RENVINIX.Atlas.Api.Configuration;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Core.System;
using RENVINIX.Atlas.Api.Data.DataSource;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Extensions;
using RENVINIX.Atlas.Platform.Data.DataSource;
using RENVINIX.Atlas.Platform.Properties;

namespace RENVINIX.Atlas.Platform.Data.Sessions
{
    /// <summary>
    /// The ServiceConnectionController is used to maintain service connections.
    /// These connections are read from configuration at startup and can be added or modified at run time.
    /// The service connections are used to create service data sources which are available to the application.
    /// </summary>
    internal sealed class ServiceConnectionController : DisposableBase, IServiceConnectionController
    {
        /// <summary>
        /// Key of the single entry, inside each instance's settings, that holds the serialized
        /// friendly name and ServiceConfig; AddOrUpdate writes it and
        /// ReadServiceConnectionForInstance reads it back.
        /// </summary>
        private const string InstanceSettingNameJson = "Json";

        /// <summary>
        /// Interval (milliseconds) at which connection states are monitored.
        /// </summary>
        private const int ConnectionMonitorIntervalMilliseconds = 10000;

        private readonly IConfigurationService configurationService;

        private readonly IDataSourceFactory dataSourceFactory;

        /// <summary>
        /// Source of truth for ServiceConnections. It is keyed by the instance GUID, whose string
        /// form is also the configuration instance name, and every access goes through lockObj.
        /// </summary>
        private readonly Dictionary<Guid, IServiceDataSource> dataSources;

        private readonly ILogger logger;

        /// <summary>
        /// Set by the first Initialise call, so a later call returns without reloading connections
        /// or starting a second monitor loop.
        /// </summary>
        private bool initialised;

        /// <summary>
        /// Guards dataSources together with the configuration writes in AddOrUpdate, Remove and
        /// LoadConnectionsFromConfiguration, so a configuration save and the matching map change
        /// happen as one step for other threads.
        /// </summary>
        private readonly object lockObj = new ();

        /// <summary>
        /// Signals that the statuses of service connections should be checked again.
        /// </summary>
        private readonly AutoResetEvent statusCheckSignal = new (false);

        /// <summary>
        /// Shared by the monitor loop and the refresh tasks started in AddOrUpdate.
        /// StopStateMonitoring cancels, disposes and nulls it; after that AddOrUpdate falls back to
        /// CancellationToken.None, and StartStateMonitoring creates a fresh one if called.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource = new ();

        public ServiceConnectionController(
            ILogger logger,
            IDataSourceFactory dataSourceFactory,
            IConfigurationService configurationService)
        {
            this.logger = logger;
            this.configurationService = configurationService;
            this.dataSources = new Dictionary<Guid, IServiceDataSource>();
            this.dataSourceFactory = dataSourceFactory;
        }

        /// <summary>
        /// Raised with the instance GUID after the lock is released, when AddOrUpdate creates a
        /// data source for an instance not yet in the map.
        /// </summary>
        public event EventHandler<Guid>? ConnectionAdded;

        /// <summary>
        /// Raised after the lock is released, when AddOrUpdate has updated an existing data source
        /// in place.
        /// </summary>
        public event EventHandler<Guid>? ConnectionModified;

        /// <summary>
        /// Raised by Remove while lockObj is still held, so handlers run inside the lock.
        /// </summary>
        public event EventHandler<Guid>? ConnectionRemoved;

        public IReadOnlyCollection<IServiceDataSource> ServiceConnections
        {
            get
            {
                lock (this.lockObj)
                {
                    // Copies the values into a new list inside the lock, so callers, including the
                    // monitor loop, enumerate a snapshot while other threads add or remove
                    // entries.
                    return this.dataSources.Values.ToList().AsReadOnly();
                }
            }
        }

        /// <summary>
        /// Add or update the specified service connection.
        /// </summary>
        /// <remarks>
        /// We write all of the changes to configuration here (JSON) and save them.  The DataSource is created
        /// or modified here.
        /// </remarks>
        public void AddOrUpdate(
            Guid serviceConnectionInstance,
            string friendlyName,
            ServiceConfig config,
            ServiceAccessToken? accessToken = null)
        {
            // Serialized before taking the lock. The access token is not passed here, so it lives
            // only on the data source's connection object and not in configuration.
            var settingValues =
                ServiceConfigSerialization.SerializeDataSourceConfig(friendlyName, config);

            bool isModification;
            lock (this.lockObj)
            {
                var serviceConnectionInstanceName = serviceConnectionInstance.ToString();
                // The map, not configuration, decides add versus update: an instance present in
                // configuration but absent from the map, for example one that failed to read at
                // startup, is treated as new.
                isModification = this.dataSources.TryGetValue(serviceConnectionInstance, out var existingDataSource);
                this.configurationService.WriteInstanceValue(
                    PlatformResources.SettingsCategoryGeneral,
                    PlatformResources.SettingsSubCategoryServiceConnections,
                    PlatformResources.SettingServiceConnections,
                    serviceConnectionInstanceName,
                    InstanceSettingNameJson,
                    settingValues,
                    true);

                this.configurationService.SaveChanges();

                // Read the service connection that was added or modified from config to ensure that the config is valid.
                var serviceConnection = ReadServiceConnectionForInstance(serviceConnectionInstanceName);
                // When the read-back fails, configuration has already been saved but the map is
                // left unchanged and no event fires, because return leaves the whole method.
                if (serviceConnection == null)
                {
                    this.logger.Error("Failed to read the service connection instance that was added or modified '" + serviceConnectionInstanceName + "'");
                    return;
                }

                // Null once StopStateMonitoring has run; the refresh then gets
                // CancellationToken.None and cannot be cancelled.
                var refreshCancellationToken = cancellationTokenSource?.Token ?? CancellationToken.None;
                if (isModification)
                {
                    // Update configuration.
                    existingDataSource!.Connection.FriendlyName = friendlyName;
                    // The existing data source object is kept and its connection mutated, so
                    // references held elsewhere see the new name, config and token; its IsChecked
                    // value is left as it was.
                    existingDataSource.Connection.Config = config;
                    existingDataSource.Connection.AccessToken = accessToken;
                    // The refresh runs on the thread pool so AddOrUpdate returns without waiting
                    // on the connection check. Passing the token to Task.Run also stops the task
                    // from starting if the token is already cancelled.
                    Task.Run(async () => await existingDataSource.RefreshConnectionState(refreshCancellationToken), refreshCancellationToken);
                }
                else
                {
                    // Create a new data source.
                    var dataSource = this.dataSourceFactory.CreateServiceDataSource(serviceConnection);
                    // Keyed by the instance read back from configuration, which equals
                    // serviceConnectionInstance because that name was produced by its ToString and
                    // parsed back.
                    this.dataSources[serviceConnection.Instance] = dataSource;
                    // Set after creation because the connection read from configuration carries no
                    // access token.
                    dataSource.Connection.AccessToken = accessToken;

                    // New connections default to checked.
                    dataSource.IsChecked = true;

                    Task.Run(async () => await dataSource.RefreshConnectionState(refreshCancellationToken), refreshCancellationToken);
                }
            }

            // Events are raised outside the lock, so handlers that read ServiceConnections or call
            // back into the controller do not run while this thread holds lockObj.
            if (isModification)
            {
                this.ConnectionModified?.Invoke(this, serviceConnectionInstance);
            }
            else
            {
                this.ConnectionAdded?.Invoke(this, serviceConnectionInstance);
            }
        }

        /// <summary>
        /// Initialise the controller.  Must be called once only).
        /// </summary>
        public void Initialise()
        {
            // A repeat call returns here without reloading or starting another monitor loop.
            if (this.initialised)
            {
                return;
            }

            this.initialised = true;

            // Loads before starting the loop. The loop itself waits up to the monitor interval
            // before its first refresh, so loaded sources are first refreshed on that pass.
            LoadConnectionsFromConfiguration();
            StartStateMonitoring();
        }

        /// <summary>
        /// Remove the instance service connection.
        /// </summary>
        public void Remove(Guid serviceConnectionInstance)
        {
            lock (this.lockObj)
            {
                var serviceConnectionInstanceName = serviceConnectionInstance.ToString();
                // Unknown instances are rejected before configuration is touched, so a
                // configuration entry that never made it into the map cannot be removed through
                // this method.
                if (!this.dataSources.ContainsKey(serviceConnectionInstance))
                {
                    this.logger.Error("Cannot delete service connection instance " + serviceConnectionInstanceName +
                        " as it does not exist");
                    return;
                }

                // A false result leaves the map entry in place and skips SaveChanges and the
                // event.
                var result = this.configurationService.RemoveInstance(
                    PlatformResources.SettingsCategoryGeneral,
                    PlatformResources.SettingsSubCategoryServiceConnections,
                    PlatformResources.SettingServiceConnections,
                    serviceConnectionInstanceName);

                if (!result)
                {
                    this.logger.Error("Unable to delete instance settings for service connection '" + serviceConnectionInstanceName +
                        "' as it was not found in the configuration");
                    return;
                }

                // Write the changes to disk.
                this.configurationService.SaveChanges();

                // Remove the data source.
                this.dataSources.Remove(serviceConnectionInstance);

                this.ConnectionRemoved?.Invoke(this, serviceConnectionInstance);
            }
        }

        /// <summary>
        /// Stopping the monitor loop is the cleanup done on disposal of managed resources.
        /// </summary>
        protected override void OnDisposeManagedResources()
        {
            this.StopStateMonitoring();
        }

        /// <summary>
        /// Load all of the service configurations from file and create the respective data
        /// sources.  Replaces all existing data sources.
        /// </summary>
        /// <remarks>
        /// This is done when the controller is initialised.
        /// </remarks>
        private void LoadConnectionsFromConfiguration()
        {
            lock (this.lockObj)
            {
                // Clearing first makes a reload replace rather than merge; if no instance names
                // exist, the map stays empty.
                this.dataSources.Clear();

                if (!this.configurationService.TryGetInstanceNames(
                        PlatformResources.SettingsCategoryGeneral,
                        PlatformResources.SettingsSubCategoryServiceConnections,
                        PlatformResources.SettingServiceConnections,
                        out var instanceNames))
                {
                    return;
                }

                // An instance whose name is not a GUID, whose settings or Json entry are missing,
                // or whose JSON raises FileFormatException yields null and is dropped, so the
                // remaining instances still load.
                var validServiceConnections = instanceNames.Select(this.ReadServiceConnectionForInstance)
                                                           .Where(serviceConnection => serviceConnection != null);

                foreach (var serviceConnection in validServiceConnections)
                {
                    // Unlike AddOrUpdate, this sets no access token, leaves IsChecked as the
                    // factory created it and starts no refresh; the monitor loop later refreshes
                    // those that are checked.
                    this.dataSources[serviceConnection!.Instance] = this.dataSourceFactory.CreateServiceDataSource(serviceConnection);
                }
            }
        }

        /// <summary>
        /// Read the service connection for the specified instance name.
        /// </summary>
        /// <returns>The service connection, or null if the instance is not valid.</returns>
        private ServiceConnection? ReadServiceConnectionForInstance(string serviceConnectionInstanceName)
        {
            // The name must parse as a GUID because both the map key and the ServiceConnection are
            // built from the parsed value.
            if (!Guid.TryParse(serviceConnectionInstanceName, out var guidInstanceName))
            {
                this.logger.Error("Service connection instance name is not a valid GUID '" + serviceConnectionInstanceName + "'");
                return null;
            }

            if (!this.configurationService.TryGetInstanceSettings(
                    PlatformResources.SettingsCategoryGeneral,
                    PlatformResources.SettingsSubCategoryServiceConnections,
                    PlatformResources.SettingServiceConnections,
                    serviceConnectionInstanceName,
                    out var settingValueMap))
            {
                // Missing settings, like a missing Json entry below, return null without logging,
                // unlike the GUID and deserialization failures.
                return null;
            }

            if (!settingValueMap.TryGetValue(InstanceSettingNameJson, out var serializedConnectionString))
            {
                return null;
            }

            try
            {
                // Only FileFormatException is caught and logged here; any other exception from
                // deserialization propagates to AddOrUpdate or LoadConnectionsFromConfiguration.
                var (friendlyName, serviceConfig) = ServiceConfigSerialization.DeserializeDataSourceConfig(serializedConnectionString);
                // The access token is not part of the serialized form, so the returned connection
                // has none.
                return new ServiceConnection(guidInstanceName)
                {
                    FriendlyName = friendlyName,
                    Config = serviceConfig
                };
            }
            catch (System.IO.FileFormatException exception)
            {
                this.logger.Error(
                    "Invalid configuration for service connection '" + serviceConnectionInstanceName + "'", exception);
            }

            return null;
        }

        private void StartStateMonitoring()
        {
            // Recreates the token source if StopStateMonitoring has already nulled it.
            if (this.cancellationTokenSource == null)
            {
                this.cancellationTokenSource = new CancellationTokenSource();
            }

            Task.Run(async () =>
            {
                // The token is read once when the loop task starts and reused for every pass.
                var token = this.cancellationTokenSource.Token;
                while (true)
                {
                    // Periodically refresh the status for all connections.
                    this.statusCheckSignal.WaitOne(ConnectionMonitorIntervalMilliseconds);
                    // WaitOne returns after the interval or when statusCheckSignal is set,
                    // whichever comes first. Each pass then snapshots ServiceConnections and
                    // starts a refresh for every checked source, and it stops starting new ones
                    // once cancellation is requested.
                    var refreshStatusTasks = this.ServiceConnections
                                                 .Where(source => source.IsChecked)
                                                 .TakeWhile(_ => !token.IsCancellationRequested)
                                                 .Select(serviceDataSource => serviceDataSource.RefreshConnectionState(token))
                                                 .ToList();

                    // Terminate the while loop here so that it's not delayed.
                    if (token.IsCancellationRequested)
                    {
                        break;
                    }

                    // Awaiting every refresh before the next wait means passes never overlap. A
                    // refresh that throws makes WhenAll throw, which ends the loop task.
                    await Task.WhenAll(refreshStatusTasks);
                }
            }, this.cancellationTokenSource.Token);
        }

        private void StopStateMonitoring()
        {
            // Cancel comes before Set so that the woken loop sees a cancelled token and breaks
            // instead of starting another pass.
            this.cancellationTokenSource?.Cancel();

            this.statusCheckSignal.Set();

            // The loop keeps its own copy of the token, which stays cancelled after the source is
            // disposed and the field is nulled.
            this.cancellationTokenSource?.Dispose();
            this.cancellationTokenSource = null;
        }
    }
}
