/*
 * Exposes a file-system folder as a data source, combining session summaries from the shared
 * SQLite session indexing cache with summaries read from SQLite files found in the folder. The
 * path, the subfolder option and the associates option are fixed or set at construction and decide
 * which sessions and folders belong to the source. Associate lookups use the index first and fall
 * back to scanning the whole folder through the file session service. Connection-state refreshes
 * check that the folder exists and is writable and publish the outcome through SetConnectionState,
 * sending status messages only on certain state changes.
 */
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Data.DataSource;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Extensions;
using RENVINIX.Atlas.Api.Filter;
using RENVINIX.Atlas.Api.Search;
using RENVINIX.Atlas.Api.Status;
using RENVINIX.Atlas.Platform.Properties;
using SELNEVO.Core;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace RENVINIX.Atlas.Platform.Data.DataSource
{
    internal sealed class IndexedFolderDataSource :
        DataSourceBase,
        IFolderDataSource
    {
        private readonly IConnectionManager connectionManager;
        private readonly IFileSessionService fileSessionService;
        private readonly IFileSystemProvider fileSystemProvider;
        private readonly ILogger logger;
        private readonly ISessionQueryService sessionQueryService;
        private readonly ISqliteFileProcessor sqliteFileProcessor;
        /// <summary>
        /// Created once in the constructor from the factory and reused by the associate fall-back
        /// scan in GetChildrenOf, which has no caller-supplied progress object.
        /// </summary>
        private readonly IProgressSessionProcessingStatusUpdate processingStatusUpdate;

        /// <summary>
        /// Backing fields for the two bindable options; they are written through SetProperty.
        /// </summary>
        private bool processAssociates;
        private bool processSubfolders;

        /// <summary>
        /// Initializes a new instance of the <see cref="IndexedFolderDataSource"/> class.
        /// </summary>
        /// <param name="name">Folder name.</param>
        /// <param name="path">Folder path.</param>
        /// <param name="processAssociates">True if associates are to be processed; false otherwise.</param>
        /// <param name="processSubfolders">True if subfolders are to be processed; false otherwise.</param>
        /// <param name="sessionQueryService">Session query service.</param>
        /// <param name="logger">The logger.</param>
        /// <param name="fileSystemProvider">Abstracted file system.</param>
        /// <param name="fileSessionService">File session service.</param>
        /// <param name="connectionManager">Connection manager service.</param>
        /// <param name="sqliteFileProcessor">SQLite file processor.</param>
        /// <param name="processingStatusUpdateFactory">The IProgressSessionProcessingStatusUpdateFactory instance used to create the IProgressSessionProcessingStatusUpdate instance wrapped by GetSessionSummariesAsync</param>
        /// <param name="signalBus">Signal bus</param>
        public IndexedFolderDataSource(
            string name,
            string path,
            bool processAssociates,
            bool processSubfolders,
            ISessionQueryService sessionQueryService,
            ILogger logger,
            IFileSystemProvider fileSystemProvider,
            IFileSessionService fileSessionService,
            IConnectionManager connectionManager,
            ISqliteFileProcessor sqliteFileProcessor,
            IProgressSessionProcessingStatusUpdateFactory processingStatusUpdateFactory,
            ISignalBus signalBus) :
            base(signalBus)
        {
            this.sessionQueryService = sessionQueryService;
            this.logger = logger;
            this.fileSystemProvider = fileSystemProvider;
            this.fileSessionService = fileSessionService;
            this.processingStatusUpdate = processingStatusUpdateFactory.Create(); 
            this.connectionManager = connectionManager;
            this.sqliteFileProcessor = sqliteFileProcessor;
            // Trailing backslashes are removed, so "C:\Data\" becomes "C:\Data"; a null or blank
            // name becomes the empty string.
            Name = string.IsNullOrWhiteSpace(name) ? string.Empty : name.TrimEnd('\\');
            FriendlyName = Name;
            // Value falls back to the trimmed name only when path is null, not when it is empty or
            // blank.
            Value = path ?? Name;
            // IsEnabled is set from the folder's existence only for a non-blank path; otherwise it
            // keeps whatever the base class holds.
            if (!string.IsNullOrWhiteSpace(path))
            {
                IsEnabled = fileSystemProvider.FolderExists(path);
            }

            Path = path;
            ProcessAssociates = processAssociates;
            ProcessSubfolders = processSubfolders;
        }

        public string Image => PlatformResources.ImageFolderOpen;

        public string Path { get; }

        public bool ProcessAssociates
        {
            get => processAssociates;
            set => SetProperty(ref processAssociates, value);
        }

        public bool ProcessSubfolders
        {
            get => processSubfolders;
            set => SetProperty(ref processSubfolders, value);
        }

        public override Type Type => typeof(IFolderDataSource);

        public override Task<IReadOnlyCollection<ISessionSummary>> GetChildrenOf(ISessionSummary sessionSummary, CancellationToken token = default)
        {
            return Task.Run(() =>
            {
                // With associate processing turned off, every session reports no children and no
                // query is made.
                if (!ProcessAssociates)
                {
                    return (IReadOnlyCollection<ISessionSummary>)new ReadOnlyCollection<ISessionSummary>(new List<ISessionSummary>());
                }

                var associateKeys = sessionSummary.AssociateKeys.ToList();
                // Associates are looked up in the index database named by the session summary
                // itself, not by this source's GetConnectionString.
                var associates = sessionQueryService.LoadSessionSummaries(sessionSummary.ConnectionString,
                    associateKeys).ToList();
                if (associates.Count == 0)
                {
                    // Fall-back behavior for data produced by a release where we were not caching associates in the SessionIndex.
                    // We enumerate all sessions and look up only the ones that are associates of this session.
                    associates = GetSessionSummaries(Expression.Empty, processingStatusUpdate, token).Where(s => associateKeys.Contains(s.Key)).ToList();
                }

                token.ThrowIfCancellationRequested();

                return new ReadOnlyCollection<ISessionSummary>(associates);
            }, token);
        }

        public override string GetConnectionString()
        {
            // The connection string comes from the connection manager's SQLite session indexing
            // cache and does not depend on Path.
            return connectionManager.GetSqliteSessionIndexingCacheConnection().ConnectionString;
        }

        public override string GetDataSourceKey()
        {
            // For friendly name "Data" and path "C:\Data" the key is "Data.C:\Data".
            return FriendlyName + "." + Path;
        }

        public override string GetDataSourceName()
        {
            return FriendlyName;
        }

        /// <summary>
        /// Builds filter groups from the indexing cache in the same way as the database source: one
        /// group per item name, one FilterItem per value.
        /// </summary>
        public override Task<IReadOnlyCollection<FilterGroup>> GetFilterGroups(CancellationToken token)
        {
            var filterGroups = new List<FilterGroup>();
            return Task.Run(() =>
            {
                foreach (var items in sessionQueryService.GetSessionDataItemNamesAndValues(GetConnectionString()))
                {
                    filterGroups.Add(new FilterGroup(items.Key, items.Value.Select(s => new FilterItem(s, items.Key)).ToList()));
                }

                return (IReadOnlyCollection<FilterGroup>)filterGroups.AsReadOnly();
            }, token);
        }

        /// <summary>
        /// Asynchronously gets the session summaries.
        /// </summary>
        /// <param name="expression">Filter expression. Can be empty.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <param name="progress">The progress tracker for used by the caller.</param>
        /// <returns>The task that returns a read-only collection of session summaries.</returns>
        public override Task<IReadOnlyCollection<ISessionSummary>> GetSessionSummariesAsync(
            Expression expression,
            CancellationToken cancellationToken,
            IProgressSessionProcessingStatusUpdate progress)
        {
            return Task.Run(() =>
            {
                var summaries = new List<ISessionSummary>();
                // A source with no path returns an empty collection, but still reports
                // cancellation if the token is already cancelled.
                if (Path == null)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    return (IReadOnlyCollection<ISessionSummary>)new ReadOnlyCollection<ISessionSummary>(summaries);
                }

                try
                {
                    // First pass: sessions already indexed in the cache for this folder, honouring
                    // the subfolder option and the filter expression; this call is not given the
                    // token or the progress tracker.
                    var indexDbSummaries = fileSessionService.GetIndexedFileSessionFolder(GetConnectionString(), Path, processSubfolders, expression, null);
                    summaries.AddRange(indexDbSummaries);

                    // Second pass: sessions read from SQLite files in the folder; only this pass
                    // receives the cancellation token and the caller's progress tracker.
                    var sqlite3DbSummaries = sqliteFileProcessor.LoadSessionSummariesForFolder(Path, ProcessSubfolders, expression, null, cancellationToken, progress).ToList();
                    summaries.AddRange(sqlite3DbSummaries);
                }
                catch (OperationCanceledException)
                {
                    // Cancellation is rethrown so it is not swallowed by the general handler
                    // below.
                    throw;
                }
                catch (Exception e)
                {
                    // Because each pass adds its results before the next starts, a failure in the
                    // second pass still returns the indexed summaries from the first.
                    logger.Debug("Error retrieving session summaries from folder " + Path, e);
                }

                // Checked again after both passes so that a cancellation arriving after the last
                // load still cancels the task.
                cancellationToken.ThrowIfCancellationRequested();

                return new ReadOnlyCollection<ISessionSummary>(summaries);
            }, cancellationToken);
        }

        public override ISessionSummary GetSessionSummary(SessionKey sessionKey)
        {
            return sessionQueryService.LoadSessionSummary(GetConnectionString(), sessionKey);
        }

        public override async Task RefreshConnectionState(CancellationToken token)
        {
            var prevState = State;
            var newStatus = State;

            try
            {
                await Task.Run(
                    () =>
                    {
                        token.ThrowIfCancellationRequested();
                        if (fileSystemProvider.FolderExists(Path))
                        {
                            // An existing folder is Valid only if it can also be written to;
                            // otherwise it is NotWritable.
                            newStatus = fileSystemProvider.CanWriteToFolder(Path)
                                ? DataSourceConnectionState.Valid
                                : DataSourceConnectionState.NotWritable;
                            return;
                        }
                        else
                        {
                            // The error message is sent only on a change into Invalid, so a folder
                            // that stays missing is not reported on each refresh.
                            if (prevState != DataSourceConnectionState.Invalid)
                            {
                                SignalBus.SendStatusMessage(
                                    "Unable to connect to " + FriendlyName,
                                    StatusMessageState.Error);
                                logger.Debug("Error while refreshing the status of the connection " + Path);
                            }

                            newStatus = DataSourceConnectionState.Invalid;
                            return;
                        }
                    },
                    token);
            }
            catch (OperationCanceledException)
            {
                logger.Debug("Refreshing status of the connection " + Path + " has been cancelled");
                // A cancelled refresh leaves the state Unknown because the folder check did not
                // complete.
                newStatus = DataSourceConnectionState.Unknown;
                return;
            }
            catch (Exception ex)
            {
                // Unexpected failures end in Unknown, and the message is suppressed only when the
                // previous state was already Unknown; this differs from the missing-folder branch,
                // which uses Invalid.
                if (prevState != DataSourceConnectionState.Unknown)
                {
                    SignalBus.SendStatusMessage(
                        "Unable to connect to " + FriendlyName,
                        StatusMessageState.Error);
                    logger.Debug("Error while refreshing the status of the connection " + Path, ex);
                }

                newStatus = DataSourceConnectionState.Unknown;
                return;
            }
            finally
            {
                // Always runs, so every path, including cancellation and failure, publishes the
                // final newStatus.
                SetConnectionState(newStatus);
            }
        }

        public bool FolderBelongsToThisDataSource(string folderPath)
        {
            // An exact match is compared case-sensitively, while the subfolder test ignores case.
            // With ProcessSubfolders on and Path "C:\Data", "C:\Data\Run1" belongs because the
            // character after the prefix is a backslash, but "C:\DataOld" does not because that
            // character is 'O'. With ProcessSubfolders off, only an exact match belongs.
            return Path == folderPath ||
                   ProcessSubfolders &&
                   folderPath.StartsWith(Path, StringComparison.OrdinalIgnoreCase) &&
                   folderPath.Length > Path.Length && folderPath[Path.Length] == '\\';
        }

        /// <summary>
        /// Used only by the associate fall-back in GetChildrenOf; it scans the folder and its
        /// subfolders through the file session service instead of the index.
        /// </summary>
        private IEnumerable<ISessionSummary> GetSessionSummaries(
            Expression expression,
            IProgressSessionProcessingStatusUpdate progress,
            CancellationToken cancellationToken)
        {
            try
            {
                return fileSessionService.LoadSessionSummariesForFolder(Path, true, expression, null, cancellationToken, progress);
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception e)
            {
                logger.Debug("Error retrieving session summaries from folder " + Path, e);
            }

            // Reached only when the load throws something other than cancellation; the error has
            // already been logged, and the fall-back then finds no associates.
            return Enumerable.Empty<ISessionSummary>();
        }
    }
}
