/*
 * Answers session queries by passing each request to an injected adapter and wrapping the results
 * as SessionSummary objects. The three LoadSessionSummaries overloads differ only in what they
 * pass to the query manager: nothing more, a result limit with a search expression, or a list of
 * keys. They share one helper that turns the returned sequence into a list. Loading a single
 * summary logs the request at trace level, and when nothing matches it logs that at information
 * level and returns null. The class keeps no state beyond its three injected dependencies, so its
 * calls need no particular order.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Search;
using RENVINIX.Atlas.Platform.Interfaces.Data.Adapters;
using RENVINIX.Atlas.Platform.Interfaces.Data.Sessions;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Platform.Data.Sessions
{
    /// <summary>
    /// Provides methods and properties for querying sessions
    /// </summary>
    internal sealed class SessionQueryService : ISessionQueryService
    {
        private readonly ILogger logger;
        private readonly IQueryManagerAdapter queryManager;
        private readonly ISessionManager sessionManager;

        public SessionQueryService(ILogger logger, IQueryManagerAdapter queryManager, ISessionManager sessionManager)
        {
            this.logger = logger;
            this.queryManager = queryManager;
            this.sessionManager = sessionManager;
        }

        /// <inheritdoc />
        public IReadOnlyDictionary<string, List<string>> GetSessionDataItemNamesAndValues(string connectionString)
        {
            // Item names and values come from the session manager, not the query manager, and are
            // returned as given.
            return sessionManager.GetSessionDataItemNamesAndValues(connectionString);
        }

        /// <inheritdoc />
        public IList<ISessionSummary> LoadSessionSummaries(string connectionString)
        {
            return GetSessionSummaryInfos(queryManager.LoadSessionSummaries(connectionString));
        }

        /// <inheritdoc />
        public IList<ISessionSummary> LoadSessionSummaries(string connectionString, int resultLimit, Expression expression)
        {
            return GetSessionSummaryInfos(queryManager.LoadSessionSummaries(connectionString, resultLimit, expression));
        }

        /// <inheritdoc />
        public IList<ISessionSummary> LoadSessionSummaries(string connectionString, IList<SessionKey> sessionKeys)
        {
            return GetSessionSummaryInfos(queryManager.LoadSessionSummaries(connectionString, sessionKeys));
        }

        /// <inheritdoc />
        public ISessionSummary LoadSessionSummary(string connectionString, SessionKey sessionKey)
        {
            logger.Trace("Loading session summary for connection: {0}, sessionKey:{1}", connectionString, sessionKey);
            // Stays null when the adapter finds no summary, so callers must check the result.
            ISessionSummary result = null;
            ISessionSummaryAdapter cachedSessionSummary = queryManager.LoadSessionSummary(connectionString, sessionKey);
            if (cachedSessionSummary != null)
            {
                result = new SessionSummary(cachedSessionSummary);
            }
            else
            {
                logger.Information("Session info cannot be loaded with key: {0}", sessionKey);
            }
            return result;
        }

        /// <summary>
        /// Builds a new list eagerly, so each adapter is wrapped once here rather than again every
        /// time the caller enumerates.
        /// </summary>
        private static IList<ISessionSummary> GetSessionSummaryInfos(IEnumerable<ISessionSummaryAdapter> sessionSummaries)
        {
            return new List<ISessionSummary>(sessionSummaries.Select(s => new SessionSummary(s)));
        }
    }
}
