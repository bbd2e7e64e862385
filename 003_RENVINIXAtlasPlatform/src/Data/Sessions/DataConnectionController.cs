/*
 * Keeps one database data source per configured connection and periodically refreshes the
 * connection state of those that are checked. Refresh reconciles the dictionary with the
 * connection manager's current list under a lock, then signals the background loop to check
 * straight away. The loop wakes on that signal or every ten seconds, copies the sources under the
 * same lock, and awaits their refreshes together. Initialise must run once before monitoring
 * starts, and disposal cancels the loop and wakes it so it can exit.
 */
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Configuration;
using RENVINIX.Atlas.Api.Core.System;
using RENVINIX.Atlas.Api.Data.DataSource;
using RENVINIX.Atlas.Api.Data.Sessions;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace RENVINIX.Atlas.Platform.Data.Sessions
{
    internal sealed class DataConnectionController : DisposableBase, IDataConnectionController
    {
        /// <summary>
        /// Longest wait between state checks when Refresh does not signal earlier.
        /// </summary>
        private const int ConnectionMonitorIntervalMilliseconds = 10000;
        private readonly IConnectionManager connectionManager;
        /// <summary>
        /// Written under the refresh lock; the monitor loop copies the values under the same lock
        /// before reading them.
        /// </summary>
        private readonly IDictionary<string, IDatabaseDataSource> dataConnections;
        /// <summary>
        /// Serialises Refresh against the monitor loop's snapshot of the dictionary.
        /// </summary>
        private readonly object dataConnectionRefreshLock = new object();
        private readonly IDataSourceFactory dataSourceFactory;
        /// <summary>
        /// Auto-reset, so one Set releases a single wait and the loop then falls back to the timed
        /// wait.
        /// </summary>
        private readonly AutoResetEvent statusCheckSignal = new AutoResetEvent(false);
        private CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();
        private bool initialised = false;

        public DataConnectionController(IConnectionManager connectionManager, IDataSourceFactory dataSourceFactory)
        {
            this.connectionManager = connectionManager;
            this.dataSourceFactory = dataSourceFactory;
            dataConnections = new Dictionary<string, IDatabaseDataSource>();
        }

        /// <summary>
        /// Exposes the dictionary's value collection directly, so it reflects later Refresh calls
        /// rather than a snapshot.
        /// </summary>
        public IEnumerable<IDatabaseDataSource> DataConnections => dataConnections.Values;

        /// <summary>
        /// The flag makes repeated calls do nothing, so only one monitor loop is started.
        /// </summary>
        public void Initialise()
        {
            if (initialised)
            {
                return;
            }

            initialised = true;
            Refresh();
            StartStateMonitoring();
        }

        /// <summary>
        /// Removal runs before addition, so the dictionary ends up holding exactly one source per
        /// key in the current connection list.
        /// </summary>
        public void Refresh()
        {
            lock (dataConnectionRefreshLock)
            {
                IReadOnlyList<IDatabaseConnection> connections = connectionManager.GetDatabaseConnections(true);
                RemoveOldDataConnections(connections);
                AddNewDataConnections(connections);

                // Wakes the monitor loop so that newly added sources are checked without waiting
                // for the interval.
                statusCheckSignal.Set();
            }
        }

        protected override void OnDisposeManagedResources()
        {
            StopStateMonitoring();
        }

        private void AddNewDataConnections(IEnumerable<IDatabaseConnection> connections)
        {
            foreach (IDatabaseConnection item in connections)
            {
                string key = GetKey(item);
                // A connection whose key already exists keeps its existing data source; only
                // unseen keys get a new one from the factory.
                if (!dataConnections.ContainsKey(key))
                {
                    IDatabaseDataSource source = dataSourceFactory.CreateDatabaseDataSource(item);
                    dataConnections.Add(key, source);
                }
            }
        }

        /// <summary>
        /// The key is the server, database and friendly names joined with no separator. For
        /// example, server "S1", database "Db" and friendly name "Main" give "S1DbMain".
        /// </summary>
        private static string GetKey(IDatabaseConnection connection)
        {
            return connection.ServerName + connection.DatabaseName + connection.FriendlyName;
        }

        private void RemoveOldDataConnections(IEnumerable<IDatabaseConnection> connections)
        {
            List<string> keys = connections.Select(GetKey).ToList();
            // Iterates a copy of the keys so that entries can be removed from the dictionary
            // during the loop.
            List<string> existingKeys = dataConnections.Keys.ToList();

            for (int i = existingKeys.Count - 1; i >= 0; i--)
            {
                string key = existingKeys[i];
                if (!keys.Contains(key))
                {
                    dataConnections.Remove(key);
                }
            }
        }

        private void StartStateMonitoring()
        {
            if (cancellationTokenSource == null)
            {
                cancellationTokenSource = new CancellationTokenSource();
            }

            // The token is also passed to Task.Run, so a loop not yet started when cancellation
            // happens is never run.
            Task.Run(
                async () =>
                    {
                        CancellationToken token = cancellationTokenSource.Token;

                        while (!token.IsCancellationRequested)
                        {
                            // The return value is ignored; a signal and a timeout both lead to the
                            // same check.
                            statusCheckSignal.WaitOne(ConnectionMonitorIntervalMilliseconds);

                            List<IDatabaseDataSource> sources;
                            // The copy lets the refreshes run outside the lock, so Refresh is not
                            // blocked while connections are checked.
                            lock (dataConnectionRefreshLock)
                            {
                                sources = dataConnections.Values.ToList();
                            }

                            // Only sources with IsChecked set are refreshed. TakeWhile stops
                            // starting new refreshes once cancellation is requested, and ToList
                            // starts the remaining refreshes before they are awaited together.
                            List<Task> refreshTasks = sources
                                .Where(source => 
                                { 
                                    return source.IsChecked; 
                                })
                                .TakeWhile(dataSource => !token.IsCancellationRequested)
                                .Select(dataSource => dataSource.RefreshConnectionState(token))
                                .ToList();

                            // Leaves without awaiting refreshes already started once cancellation
                            // is seen.
                            if (token.IsCancellationRequested)
                            {
                                break;
                            }

                            await Task.WhenAll(refreshTasks);
                        }
                    },
                cancellationTokenSource.Token);
        }

        /// <summary>
        /// Cancel runs first so that the loop, once woken by Set, sees the request and exits
        /// instead of waiting another full interval.
        /// </summary>
        private void StopStateMonitoring()
        {
            cancellationTokenSource?.Cancel();
            statusCheckSignal?.Set();
            cancellationTokenSource?.Dispose();
            // Cleared so that a later StartStateMonitoring creates a new source rather than reuse
            // a disposed one.
            cancellationTokenSource = null;
        }
    }
}
