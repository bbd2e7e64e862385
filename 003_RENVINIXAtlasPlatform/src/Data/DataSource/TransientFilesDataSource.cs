/*
 * Exposes an explicit list of session files as a data source that has no index.
 * GetSessionSummariesAsync passes FilePaths to the file session service, which picks out the
 * session files and loads their summaries under the given expression. RefreshConnectionState
 * probes every path and publishes a single connection state. FilePaths must be assigned before
 * RefreshConnectionState or GetDataSourceKey runs; only the summary query tolerates a null list.
 * This source reports no child sessions and no filter groups.
 */
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Data;
using RENVINIX.Atlas.Api.Data.DataSource;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Filter;
using RENVINIX.Atlas.Api.Search;
using SELNEVO.Core;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace RENVINIX.Atlas.Platform.Data.DataSource
{
    internal class TransientFilesDataSource : DataSourceBase, ITransientFilesDataSource
    {
        private readonly IFileSessionService fileSessionService;
        private readonly IFileSystemProvider fileSystemProvider;
        private readonly ILogger logger;
        /// <summary>
        /// Replaced as a whole through the FilePaths setter; GetSessionSummariesAsync treats a null
        /// list as no files.
        /// </summary>
        private List<string> filePaths;
        
        public TransientFilesDataSource(ILogger logger, IFileSessionService fileSessionService, IFileSystemProvider fileSystemProvider, ISignalBus signalBus) : base(signalBus)
        {
            this.logger = logger;
            this.fileSessionService = fileSessionService;
            this.fileSystemProvider = fileSystemProvider;
        }
        
        public List<string> FilePaths
        {
            get => filePaths;
            // Adding to or removing from the list in place bypasses SetProperty; only assigning a
            // new list goes through it.
            set => SetProperty(ref filePaths, value);
        }

        /// <summary>
        /// Reports IFilesDataSource, not its own interface, as its Type.
        /// </summary>
        public override Type Type { get; } = typeof(IFilesDataSource);

        public override Task<IReadOnlyCollection<ISessionSummary>> GetChildrenOf(ISessionSummary sessionSummary, CancellationToken token = default(CancellationToken))
        {
            return Task.FromResult<IReadOnlyCollection<ISessionSummary>>(new List<ISessionSummary>());
        }

        public override string GetDataSourceKey()
        {
            // The first path serves as the key, e.g. ["x", "y"] gives "x". An empty list gives
            // null, and a null list makes FirstOrDefault throw ArgumentNullException.
            return FilePaths.FirstOrDefault();
        }

        public override Task<IReadOnlyCollection<FilterGroup>> GetFilterGroups(CancellationToken token)
        {
            return Task.FromResult<IReadOnlyCollection<FilterGroup>>(new List<FilterGroup>());
        }

        public override Task<IReadOnlyCollection<ISessionSummary>> GetSessionSummariesAsync(Expression expression, CancellationToken cancellationToken, IProgressSessionProcessingStatusUpdate progress)
        {
            return Task.Run<IReadOnlyCollection<ISessionSummary>>(() =>
            {
                var summaries = new List<ISessionSummary>();
                // With no paths, the task still honours cancellation before returning an empty
                // collection.
                if (FilePaths == null)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    return new ReadOnlyCollection<ISessionSummary>(summaries);
                }

                try
                {
                    var sessionFilesAll = fileSessionService.GetSessionFiles(FilePaths);
                    var files = fileSessionService.LoadSessionSummariesForFiles(sessionFilesAll, expression, null, cancellationToken, progress);
                    summaries.AddRange(files);

                    cancellationToken.ThrowIfCancellationRequested();
                }
                catch (OperationCanceledException)
                {
                    // Cancellation is rethrown so the task ends as cancelled instead of being
                    // logged as an error.
                    throw;
                }
                catch (Exception ex)
                {
                    // Any other failure is logged and the empty list is returned, so callers see
                    // an error the same way they see files that hold no sessions.
                    logger.Error("Error retrieving session summaries from files.", ex);
                }

                // Checked again after the catch, so a cancellation that arrives while a load fails
                // or while logging still cancels the task.
                cancellationToken.ThrowIfCancellationRequested();
                return new ReadOnlyCollection<ISessionSummary>(summaries);
            }, cancellationToken);
        }

        public override ISessionSummary GetSessionSummary(SessionKey sessionKey)
        {
            // Lookup by key is not supported here; callers must go through
            // GetSessionSummariesAsync.
            throw new InvalidOperationException($"Cannot get the session summary by key from a non-indexed datasource");
        }

        public override async Task RefreshConnectionState(CancellationToken token)
        {
            var newStatus = State;
            try
            {
                await Task.Run(() =>
                {
                    token.ThrowIfCancellationRequested();
                
                    // Full access to every file is tested first. TrueForAll on an empty list is
                    // true, so no files gives Accessible. A null FilePaths throws here and ends as
                    // Error through the general catch.
                    if (FilePaths.TrueForAll(filePath => fileSystemProvider.CanAccessFile(filePath)))
                    {
                        newStatus = DataSourceConnectionState.Accessible;
                        return;
                    }

                    // Reached only when some file fails CanAccessFile. For example, two files that
                    // are both granted read-only access give InaccessibleForWriting, while a
                    // single file that is refused gives Inaccessible.
                    if (FilePaths.TrueForAll(filePath => fileSystemProvider.CanAccessFileInReadOnlyMode(filePath) == ReadOnlyFileAccessVerificationResult.AccessGranted))
                    {
                        newStatus = DataSourceConnectionState.InaccessibleForWriting;
                        return;
                    }
                    newStatus = DataSourceConnectionState.Inaccessible;

                }, token);
            }
            catch (OperationCanceledException)
            {
                logger.Debug($"Refreshing status of the connection {Name} has been cancelled");
                // A cancelled probe publishes Invalid instead of keeping the previous state.
                newStatus = DataSourceConnectionState.Invalid;
            }
            catch (Exception ex)
            {
                logger.Debug($"Error while refreshing the status of the connection {Name}", ex);
                newStatus = DataSourceConnectionState.Error;
            }
            finally
            {
                // Runs on every path, so exactly one state is published per call, including after
                // cancellation or failure.
                SetConnectionState(newStatus);
            }
        }
    }
}
