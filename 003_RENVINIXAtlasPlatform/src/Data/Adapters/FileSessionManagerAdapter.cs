/*
 * Wraps one FileSessionManager and converts its results and events into this API's types.
 * InitialiseFileSessionManager creates the manager once and subscribes HandleSessionEventOccurred,
 * which maps each recognised SessionEventType onto one of this adapter's own events. The query
 * methods pass their arguments to the manager and wrap each returned summary in a
 * SessionSummaryAdapter inside a SessionSummary. Load logs the request and rethrows any failure as
 * a LoadSessionException. Every member except the constructor, the events and IsInitialised
 * dereferences fileSessionManager, so InitialiseFileSessionManager must run first; otherwise those
 * calls hit a null reference.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Exceptions;
using RENVINIX.Atlas.Api.Search;
using RENVINIX.Atlas.Platform.Data.Sessions;
using RENVINIX.Atlas.Platform.Extensions;
using RENVINIX.Atlas.Platform.Interfaces.Data.Adapters;
using SELNEVO.Core;
using MESL.SqlRace.Domain;
using MESL.SqlRace.Domain.Query;
using ISessionSummary = RENVINIX.Atlas.Api.Data.Sessions.ISessionSummary;
using FileSessionManager = MESL.SqlRace.Domain.FileSessionManager;
using SessionSummary = RENVINIX.Atlas.Platform.Data.Sessions.SessionSummary;

// ReSharper disable InconsistentNaming - having UDP names here is more readable
namespace RENVINIX.Atlas.Platform.Data.Adapters
{
    /// <summary>
    /// Adapter for the UtilityDataProcessing (UDP) FileSessionManager within MESL.SqlRace.Domain.
    /// </summary>
    internal sealed class FileSessionManagerAdapter: IFileSessionManagerAdapter
    {
        #region Fields

        private readonly ILogger logger;
        private readonly ISessionSummaryFactory sessionSummaryFactory;
        /// <summary>
        /// Null until InitialiseFileSessionManager runs. It is not readonly because it is created
        /// there rather than in the constructor.
        /// </summary>
        private FileSessionManager fileSessionManager;

        #endregion

        #region Constructors

        public FileSessionManagerAdapter(ISessionSummaryFactory sessionSummaryFactory,
                                         ILogger logger)
        {
            this.sessionSummaryFactory = sessionSummaryFactory;
            this.logger = logger;
        }

        #endregion

        #region Events

        public event EventHandler<IdentifierEventArgs<SessionKey>> FileSessionConfigurationAvailable;

        public event EventHandler<IdentifierEventArgsWithMessage<SessionKey>> FileSessionConfigurationProcessingError;

        public event EventHandler<IdentifierEventArgsWithMessage<SessionKey>> FileSessionConfigurationProcessingStep;

        public event EventHandler<FileSessionEventArgs> FileSessionIndexed;

        public event EventHandler<FileSessionEventArgs> FileSessionDeleted;

        #endregion

        #region Methods

        /// <summary>
        /// Set to true only by InitialiseFileSessionManager in this class. Its setter is public,
        /// but setting it back to false leaves fileSessionManager in place, so a later
        /// InitialiseFileSessionManager call still returns early.
        /// </summary>
        public bool IsInitialised { get; set; }

        /// <summary>
        /// Delegates to the manager's ComputeGuidFor, so the key depends only on how the manager
        /// derives it from the path string.
        /// </summary>
        public SessionKey ComputeFileSessionKey(string fileSessionPath) { return fileSessionManager.ComputeGuidFor(fileSessionPath); }

        /// <summary>
        /// This overload passes a null expression and a null limit, so no filter is applied by this
        /// adapter.
        /// </summary>
        public IEnumerable<ISessionSummary> GetIndexedFileSessionFolder(string connectionString, string path, bool includeSubdirectories) { return GetIndexedFileSessionFolder(connectionString, path, includeSubdirectories, null, null); }

        public IEnumerable<ISessionSummary> GetIndexedFileSessionFolder(string connectionString,
                                                                        string path,
                                                                        bool includeSubdirectories,
                                                                        Expression expression,
                                                                        int? resultLimit)
        {
            var summaries = new List<ISessionSummary>();

            // When the filter comes back null, the Where clause below keeps every summary because
            // the null-conditional falls through to true.
            var filter = expression.ToIFilter();

            foreach (var summary in fileSessionManager.GetIndexedFileSessionFolder(connectionString, path, includeSubdirectories)
                .Where(s => filter?.IsMatch(s) ?? true))
            {
                // Each manager summary is wrapped twice: first in the adapter, then in the
                // platform SessionSummary that callers see.
                var fileSession = new SessionSummary(new SessionSummaryAdapter(summary));

                summaries.Add(fileSession);
            }

            return summaries;
        }

        public void InitialiseFileSessionManager()
        {
            // Makes initialisation idempotent, so repeated calls neither replace the manager nor
            // subscribe HandleSessionEventOccurred a second time.
            if (fileSessionManager != null)
            {
                return;
            }

            // Create the file session manager.
            fileSessionManager = FileSessionManager.CreateFileSessionManager();

            // Set up event handler.

            fileSessionManager.FileSessionEventOccurred += HandleSessionEventOccurred;

            // Set only after the handler is attached, so a true value means events are already
            // being forwarded.
            IsInitialised = true;
        }

        public bool IsSessionFile(string path) { return fileSessionManager.IsSessionFile(path); }

        #endregion

        #region Utility Methods

        private void HandleFileSessionConfigurationAvailable(SessionKey sessionKey)
        {
            FileSessionConfigurationAvailable?.Invoke(this, new IdentifierEventArgs<SessionKey>(sessionKey));
        }

        private void HandleFileSessionConfigurationError(SessionEventArgs eventArgs)
        {
            FileSessionConfigurationProcessingError?.Invoke(this, new IdentifierEventArgsWithMessage<SessionKey>(eventArgs.SessionKey, eventArgs.Message));
        }

        private void HandleFileSessionConfigurationProcessingStep(SessionEventArgs eventArgs)
        {
            FileSessionConfigurationProcessingStep?.Invoke(this, new IdentifierEventArgsWithMessage<SessionKey>(eventArgs.SessionKey, eventArgs.Message));
        }

        private void HandleFileSessionIndexed(SessionEventArgs sessionEvent)
        {
            // Only the value of the first entry in EventDetails is inspected. If that value is not
            // a FileSessionSummary, the indexed event is dropped and nothing is raised.
            if (!(sessionEvent.EventDetails.FirstOrDefault().Value is FileSessionSummary fileSessionSummary))
            {
                return;
            }

            FileSessionIndexed?.Invoke(this, new FileSessionEventArgs(fileSessionSummary.FileSessionPath, sessionEvent.SessionKey));
        }

        private void HandleFileSessionDeleted(SessionEventArgs sessionEvent)
        {
            // Uses the same first-entry rule as HandleFileSessionIndexed. A deletion whose first
            // detail is not a FileSessionSummary is not reported.
            if (!(sessionEvent.EventDetails.FirstOrDefault().Value is FileSessionSummary fileSessionSummary))
            {
                return;
            }

            FileSessionDeleted?.Invoke(this, new FileSessionEventArgs(fileSessionSummary.FileSessionPath, sessionEvent.SessionKey));
        }

        /// <summary>
        /// Maps five manager event types onto this adapter's events. Any other SessionEventType
        /// falls out of the switch and is ignored.
        /// </summary>
        private void HandleSessionEventOccurred(object sender, SessionEventArgs eventArgs)
        {
            switch (eventArgs.EventType)
            {
                case SessionEventType.IndexFileSessionCompleted:
                    // Completion of indexing is reported as configuration availability and carries
                    // only the session key, with no message.
                    HandleFileSessionConfigurationAvailable(eventArgs.SessionKey);
                    break;

                case SessionEventType.UpdateFileSessionIndexError:
                    HandleFileSessionConfigurationError(eventArgs);
                    break;

                case SessionEventType.UpdateFileSessionIndexProcessingUpdate:
                    HandleFileSessionConfigurationProcessingStep(eventArgs);
                    break;

                case SessionEventType.IndexFileSessionIndexed:
                    HandleFileSessionIndexed(eventArgs);
                    break;

                case SessionEventType.IndexFileSessionDeletedInIndex:
                    HandleFileSessionDeleted(eventArgs);
                    break;
            }
        }

        #endregion

        #region IFileSessionManagerAdapter Members

        /// <summary>
        /// Passes associatesToLoad to the manager as a list, or as null when none are given.
        /// </summary>
        public IClientSession Load(string fileSession, IEnumerable<string> associatesToLoad = null)
        {
            try
            {
                // The associates sequence is enumerated here to count it, again in the loop below,
                // and once more by ToList in the load call.
                logger.Trace("File Session Manager Adapter: Loading session: {0} with {1} associated sessions", fileSession, associatesToLoad != null ? associatesToLoad.Count() : 0);

                if (associatesToLoad != null)
                {
                    foreach (var loop in associatesToLoad)
                    {
                        logger.Trace("File Session Manager Adapter: Associated session: {0}", loop);
                    }
                }

                logger.Trace("File Session Manager Adapter: session loaded");

                return fileSessionManager.Load(fileSession, associatesToLoad?.ToList());
            }
            catch (Exception ex)
            {
                // Any exception from the trace calls or the manager, including one caused by an
                // uninitialised manager, reaches callers as a LoadSessionException built from the
                // original exception.
                throw new LoadSessionException(ex);
            }
        }

        public IEnumerable<ISessionSummary> LoadSessionSummariesForFiles(IEnumerable<string> files, Expression expression, int? resultLimit, CancellationToken token, IProgressSessionProcessingStatusUpdate progress)
        {
            // files must not be null because ToList is called on it directly. A null progress is
            // passed on as null through the null-conditional.
            var summaries = fileSessionManager.LoadSessionSummariesForFiles(files.ToList(), token, progress?.ToInternal());

            var sessions = new List<ISessionSummary>();

            foreach (var summary in summaries)
            {
                // Wraps each summary the same way as GetIndexedFileSessionFolder, in input order.
                var sessionSummary = new SessionSummary(new SessionSummaryAdapter(summary));

                sessions.Add(sessionSummary);
            }

            return sessions;
        }

        public IEnumerable<ISessionSummary> LoadSessionSummariesForPath(string folderPath, bool includeSubdirectories, Expression expression, int? resultLimit, CancellationToken token, IProgressSessionProcessingStatusUpdate progress)
        {
            // A null expression yields a null filter, which is passed unchanged to the manager.
            IFilter filter = expression?.ToIFilter();

            var orderBy = new List<SortCriterion>();

            // A sort criterion is added only when the expression names a sort field. Otherwise an
            // empty orderBy list goes to the manager.
            if (expression?.SortField != null)
            {
                orderBy.Add(expression.ExtractSortCriterion());
            }

            // ToList materialises the whole result before returning, so the manager's enumeration
            // runs once, here.
            var sessions = fileSessionManager.LoadSessionSummariesForPath(folderPath, includeSubdirectories, filter, orderBy, token: token, progress: progress.ToInternal())
                .Select(sessionSummary => new SessionSummary(new SessionSummaryAdapter(sessionSummary))).Cast<ISessionSummary>().ToList();

            // Hint to the collection that we're not going to be putting more items in there - potentially a huge memory saving.
            sessions.TrimExcess();

            // The returned list has already had its spare capacity released by TrimExcess above.
            return sessions;
        }

        #endregion
    }
}
