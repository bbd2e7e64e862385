/*
 * Implements session queries against an RTA service. For each call it gets a cached manager for
 * the connection's URIs from the provider. It then sets the connection's access token on that
 * manager and runs the request while holding a per-manager gate. Results are wrapped as
 * RTASessionSummary objects that share this service's signal bus. Filter groups come from the
 * service's session metamodel. Listing converts the optional search expression into RTA filter
 * criteria and sorts before querying.
 */
using RENVINIX.Atlas.Api.Configuration;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Filter;
using RENVINIX.Atlas.Api.Search;
using SELNEVO.RTA.Model.Index;
using PRIDETIX.SqlRace.RTA;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace RENVINIX.Atlas.Platform.RTA
{
    internal sealed class RTASessionQueryService : IServiceSessionQueryService
    {
        /// <summary>
        /// The table is keyed weakly by manager instance. Each manager gets its own semaphore, and
        /// the semaphore can be collected along with the manager.
        /// </summary>
        private static readonly ConditionalWeakTable<object, SemaphoreSlim> Gates = new ConditionalWeakTable<object, SemaphoreSlim>();
        private readonly IRTASessionManagerProvider provider;
        private readonly ISignalBus signalBus;

        /// <summary>
        /// Serialises calls on one manager. Setting the access token and running the query happen
        /// together inside the gate, so another caller cannot change the token before this query
        /// starts. The gate is held until the returned task completes.
        /// </summary>
        private static async Task<T> RunExclusiveAsync<T>(object manager, Func<Task<T>> query, CancellationToken cancellationToken)
        {
            var gate = Gates.GetValue(manager, _ => new SemaphoreSlim(1, 1));
            // Cancellation during the wait throws before the gate is acquired, so the finally
            // block never releases a gate that was not taken.
            await gate.WaitAsync(cancellationToken);
            try
            {
                return await query();
            }
            finally
            {
                gate.Release();
            }
        }

        public RTASessionQueryService(ISignalBus signalBus, IRTASessionManagerProvider provider)
        {
            this.signalBus = signalBus;
            this.provider = provider;
        }

        public async Task<IServiceSessionSummary> FindSessionByIdentityAsync(IServiceConnection connection, string identity, CancellationToken cancellationToken = default)
        {
            if (connection is null)
            {
                throw new ArgumentNullException(nameof(connection));
            }

            if (identity is null)
            {
                throw new ArgumentNullException(nameof(identity));
            }

            var config = connection.Config;
            var sessionManager = provider.GetSessionManager(config.Uri, config.WebSocketUri);
            var session = await RunExclusiveAsync(sessionManager, () =>
            {
                // The token is null when the connection has no access token, and that null is
                // passed on as is.
                sessionManager.SetAccessToken(connection.AccessToken?.Token);
                return sessionManager.FindSessionAsync(identity, cancellationToken: cancellationToken);
            }, cancellationToken);
            // A session that is not found gives null rather than an exception.
            return session is null ? null : new RTASessionSummary(config.Uri, session, signalBus);
        }

        public async Task<IReadOnlyCollection<FilterGroup>> GetFilterGroupsAsync(IServiceConnection connection, CancellationToken cancellationToken = default)
        {
            if (connection == null)
            {
                throw new ArgumentNullException(nameof(connection));
            }

            var config = connection.Config;
            var sessionManager = provider.GetSessionManager(config.Uri, config.WebSocketUri);
            var metamodel = await RunExclusiveAsync(sessionManager, () =>
            {
                sessionManager.SetAccessToken(connection.AccessToken?.Token);
                return sessionManager.GetSessionMetamodelAsync(sessionOptions: null, cancellationToken: cancellationToken);
            }, cancellationToken);
            // A missing metamodel gives an empty list, so callers always receive a collection.
            if (metamodel == null)
            {
                return new List<FilterGroup>();
            }

            var filterGroups = new List<FilterGroup>();
            // Each group key becomes one filter group. Its items are the non-null constraint
            // values under that key.
            foreach (var propertyGroup in metamodel.Details.GroupBy(s => s.Key))
            {
                // Each constraint value's string form is used as the item value, the display name
                // and the name, with the group key attached.
                var filterGroup =
                    propertyGroup
                    .SelectMany(s => s.Value.Constraints.Values)
                    .Where(s => s != null)
                    .Select(s => new FilterItem(s.ToString(), propertyGroup.Key) { DisplayName = s.ToString(), Name = s.ToString() })
                    .ToList();

                filterGroups.Add(new FilterGroup(propertyGroup.Key, filterGroup));
            }

            return filterGroups;
        }

        public async Task<bool> IsServiceAvailableAsync(IServiceConnection connection, CancellationToken cancellationToken = default)
        {
            if (connection == null)
            {
                throw new ArgumentNullException(nameof(connection));
            }

            var config = connection.Config;
            var sessionManager = provider.GetSessionManager(config.Uri, config.WebSocketUri);
            var info = await RunExclusiveAsync(sessionManager, () =>
            {
                sessionManager.SetAccessToken(connection.AccessToken?.Token);
                return sessionManager.GetServiceInfoAsync(cancellationToken);
            }, cancellationToken);
            return info != null;
        }

        public async Task<IReadOnlyCollection<IServiceSessionSummary>> ListSessionsAsync(IServiceConnection connection,
            int resultLimit = 0,
            Expression expression = null,
            CancellationToken cancellationToken = default)
        {
            if (connection == null)
            {
                throw new ArgumentNullException(nameof(connection));
            }

            var config = connection.Config;
            var sessionManager = provider.GetSessionManager(config.Uri, config.WebSocketUri);
            // The expression may be null here, because ToRtaQuery is an extension method that
            // handles a null receiver.
            var (filterCriteria, sorts) = expression.ToRtaQuery();
            var page = await RunExclusiveAsync(sessionManager, () =>
            {
                sessionManager.SetAccessToken(connection.AccessToken?.Token);
                // The SessionFilterQuery conversion is skipped when there are no criteria.
                // resultLimit is passed through unchanged, including its default of 0.
                return sessionManager.QuerySessionsAsync(filterCriteria != null ? SessionFilterQuery.ToQuery(filterCriteria) : null, null,
                    sorts, 0, resultLimit, null, cancellationToken: cancellationToken);
            }, cancellationToken);
            // A null page gives null here, which the fallback on the next line turns into an empty
            // list.
            var propertyCollection = page?.Sessions.Select(s => new RTASessionSummary(config.Uri, s, signalBus)).ToList();
            return propertyCollection ?? new List<RTASessionSummary>();

        }
    }
}
