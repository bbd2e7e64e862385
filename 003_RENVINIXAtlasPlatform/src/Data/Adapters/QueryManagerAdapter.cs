/*
 * Runs session queries and turns each returned SessionSummary into a SessionSummaryAdapter. Every
 * public load creates its own QueryManager from the connection string and disposes it when the
 * call ends. The list overloads all go through GetSessionSummaries, passing null for the
 * conditions they do not use. That method builds one And filter that always excludes
 * waiting-recording sessions and optionally adds expression, key or folder conditions. The
 * single-session load filters on the key alone, and a FileNotFoundException while creating the
 * manager is reported and logged before being rethrown.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Extensions;
using RENVINIX.Atlas.Api.Search;
using RENVINIX.Atlas.Api.Status;
using RENVINIX.Atlas.Platform.Interfaces.Data.Adapters;
using RENVINIX.Atlas.Platform.Interfaces.Data.Sessions;
using SELNEVO.Core;

using MESL.SqlRace.Domain;
using MESL.SqlRace.Domain.Query;

namespace RENVINIX.Atlas.Platform.Data.Adapters
{
    internal sealed class QueryManagerAdapter : IQueryManagerAdapter
    {
        /// <summary>
        /// Field name used by both key lookups; the key's string form is matched exactly against
        /// it.
        /// </summary>
        private const string SessionGuidFileName = "SessionGUID";
        /// <summary>
        /// Identifier value excluded by the base filter in GetSessionSummaries, so list results
        /// skip such sessions; LoadSessionSummary does not apply this exclusion.
        /// </summary>
        private const string SessionWaitingRecording = "Waiting Recording";
        private readonly ILogger logger;
        private readonly ISignalBus signalBus;

        public QueryManagerAdapter(ISignalBus signalBus, ILogger logger)
        {
            this.signalBus = signalBus;
            this.logger = logger;
        }

        public IList<ISessionSummaryAdapter> LoadSessionSummaries(string connectionString, string folder, bool processSubfolders)
        {
            return GetSessionSummaries(connectionString, null, null, folder, processSubfolders, null);
        }

        public IList<ISessionSummaryAdapter> LoadSessionSummaries(string connectionString)
        {
            return GetSessionSummaries(connectionString, null, null, null, null, null);
        }

        public IList<ISessionSummaryAdapter> LoadSessionSummaries(string connectionString, int resultLimit, Expression expression)
        {
            return GetSessionSummaries(connectionString, resultLimit, null, null, null, expression);
        }

        public IList<ISessionSummaryAdapter> LoadSessionSummaries(string connectionString, IEnumerable<SessionKey> keys)
        {
            return GetSessionSummaries(connectionString, null, keys, null, null, null);
        }

        public ISessionSummaryAdapter LoadSessionSummary(string connectionString, SessionKey sessionKey)
        {
            // FirstOrDefault gives null when no session matches and the first result when several
            // do.
            IFilter searchFilter = new ScalarFilter(SessionGuidFileName, MatchingRule.ExactMatch, sessionKey.ToString(), true);
            using (var qm = CreateQueryManager(connectionString))
            {
                qm.Filter = searchFilter;
                return GetSessionSummaryAdapters(qm.ExecuteQuery()).FirstOrDefault();
            }
        }

        private QueryManager CreateQueryManager(string connectionString)
        {
            try
            {
                return QueryManager.CreateQueryManager(connectionString);
            }
            catch (FileNotFoundException exception)
            {
                // Only FileNotFoundException is handled here: it is sent as an error status
                // message and logged, then the bare throw keeps the original stack trace. Any
                // other exception passes through without being reported.
                signalBus.SendStatusMessage(exception.Message, StatusMessageState.Error);
                logger.Error(exception.Message, exception);
                throw;
            }
        }

        /// <summary>
        /// Each null argument switches its condition off. For example, LoadSessionSummaries(cs, 50,
        /// expr) gives resultLimit 50 and an expression, so the query gets the waiting-recording
        /// rule, the expression's filter and sort, and a limit of 50.
        /// </summary>
        private IList<ISessionSummaryAdapter> GetSessionSummaries(string connectionString, int? resultLimit, IEnumerable<SessionKey> keys, string folder, bool? processSubfolders, Expression expression)
        {
            using (var queryManager = CreateQueryManager(connectionString))
            {
                var compositeFilter = new CompositeFilter(CombineType.And);
                var waitingRecordingFilter = new ScalarFilter("Identifier", MatchingRule.NotEqual, SessionWaitingRecording, false);
                compositeFilter.Add(waitingRecordingFilter);

                if (expression != null)
                {
                    // ToIFilter may return null, in which case the expression contributes only its
                    // sort criterion.
                    var expressionFilter = expression.ToIFilter();
                    if (expressionFilter != null)
                    {
                        compositeFilter.Add(expressionFilter);
                    }

                    if (!string.IsNullOrWhiteSpace(expression.SortField))
                    {
                        queryManager.AddSortCriterion(expression.ExtractSortCriterion());
                    }
                }

                // Keys take precedence, so folder arguments are ignored whenever a key list is
                // given. Each key becomes an exact match and the matches are joined with Or, so a
                // session matching any key passes; an empty list still adds an Or group with no
                // members.
                if (keys != null)
                {
                    var sessionGuidFilter = new CompositeFilter(CombineType.Or);
                    foreach (SessionKey sessionKey in keys)
                    {
                        sessionGuidFilter.Add(new ScalarFilter(SessionGuidFileName, MatchingRule.ExactMatch, sessionKey.ToString(), true));
                    }

                    compositeFilter.Add(sessionGuidFilter);
                }
                else if (folder != null && processSubfolders.HasValue)
                {
                    // Reached only when both folder and processSubfolders are set, which only the
                    // folder overload supplies.
                    var folderFilter = new FolderFilter(folder, processSubfolders.Value);
                    compositeFilter.Add(folderFilter);
                }

                queryManager.Filter = compositeFilter;
                queryManager.SearchOptions = SearchOptions.ApplySortFields;
                // With a limit the query runs with 1 as its first argument and the limit as its
                // second; without one it runs unrestricted.
                return GetSessionSummaryAdapters(resultLimit.HasValue
                    ? queryManager.ExecuteQuery(1, resultLimit.Value)
                    : queryManager.ExecuteQuery());
            }
        }

        /// <summary>
        /// Wraps the summaries in query order; an empty sequence yields an empty list, not null.
        /// </summary>
        private static IList<ISessionSummaryAdapter> GetSessionSummaryAdapters(IEnumerable<SessionSummary> sessionSummaries)
        {
            IList<ISessionSummaryAdapter> sessionSummaryAdapters = new List<ISessionSummaryAdapter>();
            foreach (var sessionSummary in sessionSummaries)
            {
                var sessionSummaryAdapter = new SessionSummaryAdapter(sessionSummary);
                sessionSummaryAdapters.Add(sessionSummaryAdapter);
            }

            sessionSummaryAdapters.TrimExcess();
            return sessionSummaryAdapters;
        }
    }
}
