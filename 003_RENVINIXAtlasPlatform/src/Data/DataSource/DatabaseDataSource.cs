/*
 * Exposes a database connection as a data source for session browsing, filtering and
 * connection-state checks. Session queries go through the session query service with the
 * connection's connection string, and reachability is tested through the session manager adapter.
 * The per-query result limit is cached in a field, filled in the constructor and refreshed
 * whenever the performance settings raise their change event. Dispose detaches that handler and
 * disposes the adapter, so an instance that is never disposed stays subscribed to the settings
 * provider.
 */
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Configuration;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Data.DataSource;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Extensions;
using RENVINIX.Atlas.Api.Filter;
using RENVINIX.Atlas.Api.Presentation.Configuration;
using RENVINIX.Atlas.Api.Search;
using RENVINIX.Atlas.Api.Status;
using RENVINIX.Atlas.Platform.Interfaces.Data.Adapters;
using RENVINIX.Atlas.Platform.Properties;
using SELNEVO.Core;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace RENVINIX.Atlas.Platform.Data.DataSource
{
    internal sealed class DatabaseDataSource :
        DataSourceBase,
        IDatabaseDataSource, IDisposable
    {
        private readonly ILogger logger;
        private readonly ISessionManagerAdapter sessionManagerAdapter;
        private readonly IPerformanceSettingsProvider performanceSettingsProvider;
        private readonly ISessionQueryService sessionQueryService;

        /// <summary>
        /// Cached copy of the performance setting, read by GetSessionSummariesAsync so that each
        /// query does not have to ask the provider.
        /// </summary>
        private int sessionQueryLimit;

        /// <summary>
        /// Initializes a new instance of the <see cref="DatabaseDataSource"/> class.
        /// </summary>
        /// <param name="connection">Database connection details.</param>
        /// <param name="sessionQueryService">Session query service.</param>
        /// <param name="logger">The logger.</param>
        /// <param name="sessionManagerAdapter">Session manager.</param>
        /// <param name="signalBus">Signal bus</param>
        public DatabaseDataSource(
            IDatabaseConnection connection,
            ISessionQueryService sessionQueryService,
            ILogger logger,
            ISessionManagerAdapter sessionManagerAdapter,
            IPerformanceSettingsProvider performanceSettingsProvider,
            ISignalBus signalBus) :
            base(signalBus)
        {
            this.sessionQueryService = sessionQueryService;
            this.logger = logger;
            this.sessionManagerAdapter = sessionManagerAdapter;
            this.performanceSettingsProvider = performanceSettingsProvider;
            FriendlyName = connection.FriendlyName;
            Value = connection.ConnectionString;
            Connection = connection;

            // The limit is loaded once before subscribing, so the field holds a value even if the
            // setting never changes; Dispose removes the subscription.
            RefreshSessionQueryLimit();

            this.performanceSettingsProvider.SessionQueryLimitChanged += HandleSessionQueryLimitChanged;
        }

        public IDatabaseConnection Connection { get; }

        public string Image => PlatformResources.ImageDatabaseConnection;

        public override Type Type => typeof(IDatabaseDataSource);

        public override Task<IReadOnlyCollection<ISessionSummary>> GetChildrenOf(ISessionSummary sessionSummary, CancellationToken token = default)
        {
            return Task.Run(() =>
            {
                // The keys are copied into a list before the background query runs, so the query
                // works on a fixed snapshot of the summary's associates.
                var keys = sessionSummary.AssociateKeys.ToList();
                var associates = sessionQueryService.LoadSessionSummaries(GetConnectionString(), keys).ToList();
                // Cancellation is checked only after the load returns; a token cancelled before
                // Task.Run starts the work stops it from starting at all.
                token.ThrowIfCancellationRequested();
                return (IReadOnlyCollection<ISessionSummary>)new ReadOnlyCollection<ISessionSummary>(associates);
            }, token);
        }

        public override string GetConnectionString()
        {
            return Connection.ConnectionString;
        }

        public override string GetDataSourceKey()
        {
            // The three parts are joined with no separator, so server "srv", database "db" and
            // friendly name "Prod" give the key "srvdbProd".
            return Connection.ServerName + Connection.DatabaseName + Connection.FriendlyName;
        }

        public override string GetDataSourceName()
        {
            // A connection with no server name is shown by its friendly name; otherwise server
            // "srv" and database "db" give "srv.db".
            if (string.IsNullOrEmpty(Connection.ServerName))
            {
                return this.FriendlyName;
            }

            return Connection.ServerName + "." + Connection.DatabaseName;
        }

        public override Task<IReadOnlyCollection<FilterGroup>> GetFilterGroups(CancellationToken token)
        {
            // The list is created outside the task and filled inside it; each call gets its own
            // list.
            var filterGroups = new List<FilterGroup>();
            return Task.Run(() =>
            {
                foreach (var items in sessionQueryService.GetSessionDataItemNamesAndValues(GetConnectionString()))
                {
                    // Each returned name becomes a group, and each of its values becomes a
                    // FilterItem that also carries the group name, so name "Track" with values A
                    // and B gives one group with two items.
                    filterGroups.Add(new FilterGroup(items.Key, items.Value.Select(s => new FilterItem(s, items.Key)).ToList()));
                }

                return (IReadOnlyCollection<FilterGroup>)filterGroups.AsReadOnly();
            }, token);
        }

        public override Task<IReadOnlyCollection<ISessionSummary>> GetSessionSummariesAsync(
            Expression expression,
            CancellationToken cancellationToken,
            IProgressSessionProcessingStatusUpdate progress)
        {
            return Task.Run(() =>
            {
                try
                {
                    // The cached limit is read when the background task runs, so a settings change
                    // made before then applies to this query.
                    var summaries = sessionQueryService.LoadSessionSummaries(
                        GetConnectionString(),
                        sessionQueryLimit,
                        expression);

                    cancellationToken.ThrowIfCancellationRequested();
                    return (IReadOnlyCollection<ISessionSummary>)new ReadOnlyCollection<ISessionSummary>(summaries);
                }
                catch (OperationCanceledException)
                {
                    // Rethrown so cancellation reaches the caller as a cancelled task instead of
                    // being logged as an error below.
                    throw;
                }
                catch (Exception ex)
                {
                    logger.Error("Error retrieving session summaries", ex);
                    // Other failures are logged and turned into an empty result, so callers get
                    // the same answer for a failing database as for a query with no matches.
                    return new List<ISessionSummary>().AsReadOnly();
                }
            }, cancellationToken);
        }

        public override ISessionSummary GetSessionSummary(SessionKey sessionKey)
        {
            return sessionQueryService.LoadSessionSummary(GetConnectionString(), sessionKey);
        }

        public override async Task RefreshConnectionState(CancellationToken token)
        {
            // Both start from the current state; newStatus is captured by the background lambda
            // and the catch blocks, and the finally block always publishes whatever value it ends
            // up with.
            var prevState = State;
            var newStatus = State;

            try
            {
                // Checked before Task.Run, so a token that is already cancelled skips the
                // connection test and ends in the Unknown state.
                token.ThrowIfCancellationRequested();

                await Task.Run(
                        () =>
                        {
                            token.ThrowIfCancellationRequested();

                            if (sessionManagerAdapter.CanConnectToDatabase(GetConnectionString()))
                            {
                                newStatus = DataSourceConnectionState.Valid;
                                return;
                            }
                            else
                            {
                                // The status message and log entry are sent only on a change into
                                // Invalid, so repeated refreshes of a database that stays
                                // unreachable do not report it again each time.
                                if (prevState != DataSourceConnectionState.Invalid)
                                {
                                    SignalBus.SendStatusMessage(
                                        $"Unable to connect to {FriendlyName}",
                                        StatusMessageState.Error);
                                    logger.Debug(
                                        $"Error while refreshing the status of the connection {FriendlyName}");
                                }

                                newStatus = DataSourceConnectionState.Invalid;
                                return;
                            }
                        },
                        token);
            }
            catch (OperationCanceledException)
            {
                logger.Debug($"Refreshing status of the connection {FriendlyName} has been cancelled");
                // A cancelled refresh leaves the state Unknown, not Invalid, because the
                // connection was never fully tested.
                newStatus = DataSourceConnectionState.Unknown;
                return;
            }
            catch (Exception ex)
            {
                // Like the unreachable case inside the task: an unexpected failure is reported
                // only when the previous state was not already Invalid, and it also ends in
                // Invalid.
                if (prevState != DataSourceConnectionState.Invalid)
                {
                    SignalBus.SendStatusMessage(
                        $"Unable to connect to  {FriendlyName}",
                        StatusMessageState.Error);
                    logger.Debug($"Error while refreshing the status of the connection {FriendlyName}", ex);
                }

                newStatus = DataSourceConnectionState.Invalid;
                return;
            }
            finally
            {
                // Runs on every path, including cancellation and failure, so the state always
                // reflects the outcome of this refresh.
                SetConnectionState(newStatus);
            }
        }

        public void Dispose()
        {
            // Detaches the handler added in the constructor so the settings provider no longer
            // holds a reference to this instance.
            performanceSettingsProvider.SessionQueryLimitChanged -= HandleSessionQueryLimitChanged;
            sessionManagerAdapter?.Dispose();
        }

        private void HandleSessionQueryLimitChanged(object sender, ValueChangedEventArgs<int> e)
        {
            RefreshSessionQueryLimit();
        }

        /// <summary>
        /// Replaces the cached limit with the provider's current value; used both at construction
        /// and on each change event.
        /// </summary>
        private void RefreshSessionQueryLimit()
        {
            sessionQueryLimit = performanceSettingsProvider.GetSessionQueryLimit();
        }
    }
}
