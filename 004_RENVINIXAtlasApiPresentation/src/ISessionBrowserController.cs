/*
 * Browses and loads sessions: it fetches session summaries through a connection string, loads a
 * session from a file, a database or a service, reindexes a folder asynchronously, and removes
 * sessions. Each load call takes the target composite session container and composite session
 * identifiers, a batch identifier, the parameter identifiers to load and the chosen summary, and
 * returns a bool. Optional associate sources, a load strategy that defaults to Explicit and a
 * recorder mapping model can also be passed. Removal works either by identifiers and keys together
 * or by identifiers down to a single session.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using RENVINIX.Atlas.Api.Core.Sessions;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Model;
using RENVINIX.Atlas.Api.Search;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Api.Presentation
{
    public interface ISessionBrowserController
    {
        /// <summary>
        /// Three overloads: all summaries for a connection, a limited set filtered by a search
        /// expression, or only those matching the given session keys.
        /// </summary>
        IList<ISessionSummary> GetSessionSummaries(string connectionString);
        IList<ISessionSummary> GetSessionSummaries(string connectionString, int resultLimit, Expression expression);
        IList<ISessionSummary> GetSessionSummaries(string connectionString, List<SessionKey> sessionKeys);

        /// <summary>
        /// File loads take the file path and optional associate file paths.
        /// </summary>
        bool LoadFileSession(CompositeSessionContainerIdentifier compositeSessionContainerInstanceIdentifier, 
                             CompositeSessionIdentifier compositeSessionInstanceIdentifier,
                             System.Guid appendBatchIdentifier, 
                             IList<string> parameterIdentifiersToLoad,
                             ISessionSummary sessionSummary,
                             string path,
                             IEnumerable<string> associatePaths = null,
                             SessionLoadStrategy loadStrategy = SessionLoadStrategy.Explicit,
                             RecorderMappingModel recorderMappingModel = null);

        /// <summary>
        /// Database loads identify associates by session key; the next overload pairs each key with
        /// a path.
        /// </summary>
        bool LoadDatabaseSession(CompositeSessionContainerIdentifier compositeSessionContainerInstanceIdentifier,
                                 CompositeSessionIdentifier compositeSessionInstanceIdentifier,
                                 System.Guid appendBatchIdentifier,
                                 IList<string> parameterIdentifiersToLoad,
                                 ISessionSummary sessionSummary,
                                 IList<SessionKey> associateKeys = null,
                                 SessionLoadStrategy loadStrategy = SessionLoadStrategy.Explicit,
                                 RecorderMappingModel recorderMappingModel = null);

        bool LoadDatabaseSession(CompositeSessionContainerIdentifier compositeSessionContainerInstanceIdentifier,
                                 CompositeSessionIdentifier compositeSessionInstanceIdentifier,
                                 System.Guid appendBatchIdentifier,
                                 IList<string> parameterIdentifiersToLoad,
                                 ISessionSummary sessionSummary,
                                 IList<(SessionKey key, string path)> associateKeys = null,
                                 SessionLoadStrategy loadStrategy = SessionLoadStrategy.Explicit,
                                 RecorderMappingModel recorderMappingModel = null);

        /// <summary>
        /// Service loads take a service-specific summary type and associates given as identity
        /// strings.
        /// </summary>
        bool LoadServiceSession(CompositeSessionContainerIdentifier compositeSessionContainerInstanceIdentifier,
                                CompositeSessionIdentifier compositeSessionInstanceIdentifier,
                                System.Guid appendBatchIdentifier,
                                IList<string> parameterIdentifiersToLoad,
                                IServiceSessionSummary sessionSummary,
                                IEnumerable<string> associateIdentities = null,
                                SessionLoadStrategy loadStrategy = SessionLoadStrategy.Explicit,
                                RecorderMappingModel recorderMappingModel = null);

        /// <summary>
        /// Asynchronous; the token lets the caller cancel reindexing.
        /// </summary>
        Task ReindexFolder(string folderPath, CancellationToken token);

        /// <summary>
        /// Remove takes both identifiers and keys for the container and composite session, while
        /// RemoveSession targets one session inside a composite session by identifiers alone.
        /// </summary>
        void Remove(CompositeSessionContainerIdentifier compositeSessionContainerIdentifier,
                    CompositeSessionContainerKey compositeSessionContainerKey,
                    CompositeSessionIdentifier compositeSessionIdentifier,
                    CompositeSessionKey compositeSessionKey);

        void RemoveSession(CompositeSessionContainerIdentifier compositeSessionContainerIdentifier,
                           CompositeSessionIdentifier compositeSessionIdentifier,
                           SessionIdentifier sessionInstanceIdentifier);
    }
}
