/*
 * Acts as a thin layer between the session browser and the session services, and keeps no state
 * beyond its injected dependencies. The query methods forward to the session query service; on any
 * exception they log it and return a new empty list. The load methods build a context for the
 * session's source: a database connection string with associate keys, a file path with associate
 * paths, or a service URI with its matching WebSocket URI. The load request factory wraps that
 * context with the container and session identifiers, optional recorder mapping info is attached,
 * and the request is queued on the session service, whose bool result is returned. The remove
 * methods queue unload requests from the unload request factory in the same way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Core.Sessions;
using RENVINIX.Atlas.Api.Configuration;
using RENVINIX.Atlas.Api.Search;
using Expression = RENVINIX.Atlas.Api.Search.Expression;
using RENVINIX.Atlas.Api.Presentation;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Data.Workflows;
using RENVINIX.Atlas.Api.Data.DataSource;
using RENVINIX.Atlas.Platform.Properties;
using System.Threading;
using System.Collections.Concurrent;
using System.Windows;

using SELNEVO.Core;
using RENVINIX.Atlas.Api.Model;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf
{
    internal sealed class SessionBrowserController : ISessionBrowserController
    {
        private readonly IConnectionManager connectionManager;
        private readonly ILogger logger;
        private readonly ISessionLoadRequestFactory sessionLoadRequestFactory;
        private readonly ISessionQueryService sessionQueryService;
        private readonly ISessionService sessionService;
        private readonly ISessionUnloadRequestFactory sessionUnloadRequestFactory;
        private readonly IServiceConnectionController serviceConnectionController;

        public SessionBrowserController(ILogger logger, ISessionService sessionService, ISessionQueryService sessionQueryService, ISessionLoadRequestFactory sessionLoadRequestFactory,
                                        ISessionUnloadRequestFactory sessionUnloadRequestFactory, IConnectionManager connectionManager, IServiceConnectionController serviceConnectionController)
        {
            this.logger = logger;
            this.sessionService = sessionService;
            this.sessionQueryService = sessionQueryService;
            this.sessionLoadRequestFactory = sessionLoadRequestFactory;
            this.sessionUnloadRequestFactory = sessionUnloadRequestFactory;
            this.connectionManager = connectionManager;
            this.serviceConnectionController = serviceConnectionController;
        }

        /// <summary>
        /// Every exception from the query service is caught and logged, and the method then falls
        /// through to an empty list. A failed query and a query with no matches therefore look the
        /// same to the caller.
        /// </summary>
        public IList<ISessionSummary> GetSessionSummaries(string connectionString, int resultLimit, Expression expression)
        {
            try
            {
                return sessionQueryService.LoadSessionSummaries(connectionString, resultLimit, expression);
            }
            catch (Exception ex)
            {
                logger.Error("Error retrieving session summaries", ex);
            }

            return new List<ISessionSummary>();
        }

        /// <summary>
        /// Requests all summaries by passing Int32.MaxValue as the limit and no filter. The null is
        /// cast to Expression so the call binds to the overload that takes a filter expression.
        /// </summary>
        public IList<ISessionSummary> GetSessionSummaries(string connectionString)
        {
            try
            {
                return sessionQueryService.LoadSessionSummaries(connectionString, Int32.MaxValue, (Expression)null);
            }
            catch (Exception ex)
            {
                logger.Error("Error retrieving session summaries", ex);
            }

            return new List<ISessionSummary>();
        }

        /// <summary>
        /// The List is cast to IList&lt;SessionKey&gt; so the call binds to the key-based
        /// LoadSessionSummaries overload. As in the other overloads, errors yield an empty list.
        /// </summary>
        public IList<ISessionSummary> GetSessionSummaries(string connectionString, List<SessionKey> sessionKeys)
        {
            try
            {
                return sessionQueryService.LoadSessionSummaries(connectionString, (IList<SessionKey>)sessionKeys);
            }
            catch (Exception ex)
            {
                logger.Error("Error retrieving session summaries", ex);
            }

            return new List<ISessionSummary>();
        }

        /// <summary>
        /// Unlike the query methods, nothing is caught here, so failures and cancellation surface
        /// through the returned task. The indexing cache connection string is read from the
        /// connection manager on each call.
        /// </summary>
        public async Task ReindexFolder(string folderPath, CancellationToken token)
        {
            await sessionService.ReindexFolder(folderPath, connectionManager.GetSqliteSessionIndexingCacheConnection().ConnectionString, token);
        }

        /// <summary>
        /// Builds the unload request from both composite identifiers and both composite keys, then
        /// only queues it; no result is returned to the caller.
        /// </summary>
        public void Remove(CompositeSessionContainerIdentifier compositeSessionContainerIdentifier, CompositeSessionContainerKey compositeSessionContainerKey, CompositeSessionIdentifier compositeSessionIdentifier, CompositeSessionKey compositeSessionKey)
        {
            ISessionUnloadRequest request = sessionUnloadRequestFactory.Create(compositeSessionContainerIdentifier, compositeSessionContainerKey, compositeSessionIdentifier, compositeSessionKey);

            sessionService.QueueSessionUnloadRequest(request);
        }
        /// <summary>
        /// Uses the factory overload that identifies the session by container identifier, composite
        /// session identifier and session instance identifier, without keys.
        /// </summary>
        public void RemoveSession(CompositeSessionContainerIdentifier compositeSessionContainerIdentifier, CompositeSessionIdentifier compositeSessionIdentifier, SessionIdentifier sessionInstanceIdentifier)
        {
            ISessionUnloadRequest request = sessionUnloadRequestFactory.Create(compositeSessionContainerIdentifier, compositeSessionIdentifier, sessionInstanceIdentifier);

            sessionService.QueueSessionUnloadRequest(request);
        }

        /// <summary>
        /// Recorder mapping info stays null when no model is given. The connection string comes
        /// from the summary itself, and associateKeys may be null. The parameter identifiers are
        /// passed alongside the request when it is queued.
        /// </summary>
        public bool LoadDatabaseSession(CompositeSessionContainerIdentifier compositeSessionContainerInstanceIdentifier, CompositeSessionIdentifier compositeSessionInstanceIdentifier, Guid appendBatchIdentifier, IList<string> parameterIdentifiersToLoad, ISessionSummary sessionSummary, IList<SessionKey> associateKeys = null, SessionLoadStrategy loadStrategy = SessionLoadStrategy.EntireSession, RecorderMappingModel recorderMappingModel = null)
        {
            var recorderMappingInfo = SetRecorderMappingInfo(recorderMappingModel);

            DatabaseSessionLoadRequestContext context = new DatabaseSessionLoadRequestContext(sessionSummary.ConnectionString, associateKeys);
            ISessionLoadRequest request = sessionLoadRequestFactory.Create(compositeSessionContainerInstanceIdentifier, compositeSessionInstanceIdentifier, sessionSummary, context, loadStrategy, appendBatchIdentifier);
            request.RecorderMappingInfo = recorderMappingInfo;
            return sessionService.QueueSessionLoadRequest(request, parameterIdentifiersToLoad);
        }
        /// <summary>
        /// Each associate here is a (key, connection string) pair, split into two parallel
        /// sequences: connection strings first, keys second. Both come from the same list in the
        /// same order, so the n-th string belongs to the n-th key. A null list passes null for
        /// both. The Select results are deferred, so they are evaluated only when the context
        /// enumerates them.
        /// </summary>
        public bool LoadDatabaseSession(CompositeSessionContainerIdentifier compositeSessionContainerInstanceIdentifier, CompositeSessionIdentifier compositeSessionInstanceIdentifier, Guid appendBatchIdentifier, IList<string> parameterIdentifiersToLoad, ISessionSummary sessionSummary, IList<(SessionKey, string)> associateKeys = null, SessionLoadStrategy loadStrategy = SessionLoadStrategy.EntireSession, RecorderMappingModel recorderMappingModel = null)
        {
            var recorderMappingInfo = SetRecorderMappingInfo(recorderMappingModel);

            DatabaseSessionLoadRequestContext context = new DatabaseSessionLoadRequestContext(sessionSummary.ConnectionString, 
                associateKeys != null ? associateKeys.Select(cs => cs.Item2) : null, 
                associateKeys != null ? associateKeys.Select(key => key.Item1) : null);
            ISessionLoadRequest request = sessionLoadRequestFactory.Create(compositeSessionContainerInstanceIdentifier, compositeSessionInstanceIdentifier, sessionSummary, context, loadStrategy, appendBatchIdentifier);
            request.RecorderMappingInfo = recorderMappingInfo;
            return sessionService.QueueSessionLoadRequest(request, parameterIdentifiersToLoad);
        }
        /// <summary>
        /// Copies the mode, instance identifier and recorder colour from the model and marks the
        /// load source as Client. A null model gives null, so the request carries no mapping.
        /// </summary>
        private static RecorderMappingInfo SetRecorderMappingInfo(RecorderMappingModel recorderMappingModel)
        {
            RecorderMappingInfo recorderMappingInfo = null;
            if (recorderMappingModel != null)
            {
                recorderMappingInfo = new RecorderMappingInfo(
                    recorderMappingModel.Mode, 
                    recorderMappingModel.InstanceIdentifier, 
                    SessionLoadSource.Client,
                    recorderMappingModel.RecorderColor);
            }
            return recorderMappingInfo;
        }

        public bool LoadFileSession(CompositeSessionContainerIdentifier compositeSessionContainerInstanceIdentifier, CompositeSessionIdentifier compositeSessionInstanceIdentifier, Guid appendBatchIdentifier, IList<string> parameterIdentifiersToLoad, ISessionSummary sessionSummary, string path, IEnumerable<string> associatePaths = null, SessionLoadStrategy loadStrategy = SessionLoadStrategy.EntireSession, RecorderMappingModel recorderMappingModel = null)
        {
            // Builds the same recorder mapping as SetRecorderMappingInfo, written inline.
            RecorderMappingInfo recorderMappingInfo = recorderMappingModel == null ? null : new RecorderMappingInfo(recorderMappingModel.Mode, recorderMappingModel.InstanceIdentifier, SessionLoadSource.Client,
                    recorderMappingModel.RecorderColor);
            // associatePaths is passed through as given and may be null, unlike the service case
            // below.
            FileSessionLoadRequestContext context = new FileSessionLoadRequestContext(path, associatePaths);
            ISessionLoadRequest request = sessionLoadRequestFactory.Create(compositeSessionContainerInstanceIdentifier, compositeSessionInstanceIdentifier, sessionSummary, context, loadStrategy, appendBatchIdentifier);
            request.RecorderMappingInfo = recorderMappingInfo;
            return sessionService.QueueSessionLoadRequest(request, parameterIdentifiersToLoad);
        }

        public bool LoadServiceSession(CompositeSessionContainerIdentifier compositeSessionContainerInstanceIdentifier, CompositeSessionIdentifier compositeSessionInstanceIdentifier, Guid appendBatchIdentifier, IList<string> parameterIdentifiersToLoad, IServiceSessionSummary sessionSummary, IEnumerable<string> associateIdentities = null, SessionLoadStrategy loadStrategy = SessionLoadStrategy.EntireSession, RecorderMappingModel recorderMappingModel = null)
        {
            var recorderMappingInfo = recorderMappingModel == null ? null : new RecorderMappingInfo(recorderMappingModel.Mode, recorderMappingModel.InstanceIdentifier, SessionLoadSource.Client,
                    recorderMappingModel.RecorderColor);
            var serviceDataSources = serviceConnectionController.ServiceConnections;

            // Takes the WebSocket URI of the first configured service connection whose URI equals
            // the summary's service URI. If none matches, webSocketUri is null, and the request is
            // still built and queued.
            var webSocketUri = serviceDataSources
                .Select(ds => ds.Connection)
                .Where(sc => sc.Config.Uri == sessionSummary.ServiceUri)
                .Select(sc => sc.Config.WebSocketUri)
                .FirstOrDefault();
            
            // A null associate list is replaced by an empty sequence before the context is built.
            ServiceSessionLoadRequestContext context = new ServiceSessionLoadRequestContext(sessionSummary.ServiceUri, webSocketUri, sessionSummary.Identity, associateIdentities ?? Enumerable.Empty<string>());
            ISessionLoadRequest request = sessionLoadRequestFactory.Create(compositeSessionContainerInstanceIdentifier, compositeSessionInstanceIdentifier, sessionSummary, context, loadStrategy, appendBatchIdentifier);
            request.RecorderMappingInfo = recorderMappingInfo;
            return sessionService.QueueSessionLoadRequest(request, parameterIdentifiersToLoad);
        }
    }
}
