/*
 * Presents one folder of session files as a data source with no index, asking the file session
 * service for the folder again on every query instead of caching. GetSessionSummariesAsync,
 * GetChildrenOf and GetFilterGroups all go through GetSessionSummaries, which turns any error
 * other than cancellation into an empty result. GetChildrenOf and GetFilterGroups report through
 * the single progress object built in the constructor, while GetSessionSummariesAsync uses the one
 * the caller passes. RefreshConnectionState, FolderBelongsToThisDataSource and GetNumberOfFiles
 * work from Path alone through the file system provider.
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
using System.Collections.Immutable;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace RENVINIX.Atlas.Platform.Data.DataSource
{
    internal class TransientFolderDataSource : DataSourceBase, ITransientFolderDataSource
    {
        private readonly IFileSessionService fileSessionService;
        private readonly IFileSystemProvider fileSystemProvider;
        private readonly ILogger logger;
        /// <summary>
        /// Created once per instance and reused by every internal reload, so concurrent
        /// GetChildrenOf and GetFilterGroups calls report to the same object.
        /// </summary>
        private readonly IProgressSessionProcessingStatusUpdate processingStatusUpdate;

        public TransientFolderDataSource(ILogger logger, IProgressSessionProcessingStatusUpdateFactory processingStatusUpdateFactory, IFileSystemProvider fileSystemProvider, IFileSessionService fileSessionService, string path, ISignalBus signalBus) : base(signalBus)
        {
            this.logger = logger;
            processingStatusUpdate = processingStatusUpdateFactory.Create();
            this.fileSystemProvider = fileSystemProvider;
            this.fileSessionService = fileSessionService;
            Path = path;
        }

        /// <summary>
        /// Set only in the constructor. A null Path makes GetSessionSummariesAsync return an empty
        /// list, but the other members pass it on unchecked.
        /// </summary>
        public string Path { get; }

        public bool ProcessAssociates => true;

        /// <summary>
        /// Fixed at false; GetNumberOfFiles likewise searches with TopDirectoryOnly.
        /// </summary>
        public bool ProcessSubfolders => false;

        public override Type Type { get; } = typeof(IFolderDataSource);

        public override Task<IReadOnlyCollection<ISessionSummary>> GetChildrenOf(ISessionSummary sessionSummary, CancellationToken token = default(CancellationToken))
        {
            return Task.Run<IReadOnlyCollection<ISessionSummary>>(() =>
            {
                // A hash set keeps each membership test constant-time while every session in the
                // folder is checked against the parent's associate keys.
                var associateKeys = sessionSummary.AssociateKeys.ToImmutableHashSet();
                // Reloads the whole folder with an empty expression, then keeps the sessions whose
                // Key is among the associates. A load error yields no children rather than an
                // exception.
                var sessions = GetSessionSummaries(Expression.Empty, token, processingStatusUpdate).Where(s => associateKeys.Contains(s.Key)).ToList();

                token.ThrowIfCancellationRequested();
                return new ReadOnlyCollection<ISessionSummary>(sessions);
            }, token);
        }

        public override string GetDataSourceKey()
        {
            // The folder path itself is the key, so two sources over the same path string report
            // the same key.
            return Path;
        }
        
        public override async Task<IReadOnlyCollection<FilterGroup>> GetFilterGroups(CancellationToken token)
        {
            // Loads every summary with an empty expression, so the groups are built from all
            // sessions in the folder.
            var sessions = await GetSessionSummariesAsync(Expression.Empty, token, processingStatusUpdate);
            return ExtractFilterGroups(sessions).ToList();
        }

        public override Task<IReadOnlyCollection<ISessionSummary>> GetSessionSummariesAsync(Expression expression, CancellationToken cancellationToken, IProgressSessionProcessingStatusUpdate progress)
        {
            return Task.Run<IReadOnlyCollection<ISessionSummary>>(() =>
            {
                if (Path == null)
                {
                    return new List<ISessionSummary>().AsReadOnly();
                }
                // ToList runs the enumeration inside the task, so the load happens off the
                // caller's thread.
                return GetSessionSummaries(expression, cancellationToken, progress).ToList();
            }, cancellationToken);
        }

        public override ISessionSummary GetSessionSummary(SessionKey sessionKey)
        {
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
                    if (fileSystemProvider.FolderExists(Path))
                    {
                        // An existing folder is Accessible if it can be written to, and otherwise
                        // InaccessibleForWriting.
                        newStatus = fileSystemProvider.CanWriteToFolder(Path) ? DataSourceConnectionState.Accessible : DataSourceConnectionState.InaccessibleForWriting;
                        return;
                    }
                    // A missing folder reports Error, not Inaccessible.
                    newStatus = DataSourceConnectionState.Error;
                }, token);
            }
            catch (OperationCanceledException)
            {
                logger.Debug($"Refreshing status of the connection {Path} has been cancelled");
                // A cancelled probe publishes Invalid; the finally block still publishes exactly
                // one state.
                newStatus = DataSourceConnectionState.Invalid;
            }
            catch (Exception ex)
            {
                logger.Debug($"Error while refreshing the status of the connection {Path}", ex);
                newStatus = DataSourceConnectionState.Error;
            }
            finally
            {
                SetConnectionState(newStatus);
            }
        }
        

        public bool FolderBelongsToThisDataSource(string folderPath)
        {
            // Exact ordinal comparison that ignores case, with no path normalisation. For example,
            // C:\Data matches c:\data, but not the same path with a trailing separator.
            return string.Equals(folderPath, Path, StringComparison.OrdinalIgnoreCase);
        }

        public int? GetNumberOfFiles()
        {
            try
            {
                // Lists every name at the top level only; GetSessionFiles then keeps the ones it
                // accepts as session files, and their count is returned.
                var files = fileSystemProvider.GetFilesInFolder(Path, "*.*", System.IO.SearchOption.TopDirectoryOnly);
                return fileSessionService.GetSessionFiles(files).Count();
            }
            catch (Exception ex)
            {
                logger.Warning($"Failed to get list of files in folder {Path}", ex);
            }
            // Null means the count could not be read, which keeps it distinct from an empty
            // folder's 0.
            return null;
        }

        private static IEnumerable<FilterGroup> ExtractFilterGroups(IReadOnlyCollection<ISessionSummary> sessionSummaries)
        {
            List<FilterGroup> groups = new List<FilterGroup>();
            // Groups every property of every session by its key. Each group gets one FilterItem
            // per occurrence, so two sessions with the same value give two items, and a null value
            // becomes a null string.
            IEnumerable<FilterGroup> result = from s in sessionSummaries.SelectMany((ISessionSummary s) => s.Properties)
                group s by s.Key into s
                select new FilterGroup(items: (from t in from t in s
                    select t.Value?.ToString()
                    select new FilterItem(t, s.Key)).ToList(), name: s.Key);
            groups.AddRange(result);
            // Fixed groups for the built-in summary fields are appended after the property groups,
            // in this order.
            groups.Add(CreateFilterGroupFromSessionSummaries(sessionSummaries, (ISessionSummary s) => s.Identifier.ToString(), "Identifier"));
            groups.Add(CreateFilterGroupFromSessionSummaries(sessionSummaries, (ISessionSummary s) => s.StartTime.ToString(), "StartTime"));
            groups.Add(CreateFilterGroupFromSessionSummaries(sessionSummaries, (ISessionSummary s) => s.EndTime.ToString(), "EndTime"));
            groups.Add(CreateFilterGroupFromSessionSummaries(sessionSummaries, (ISessionSummary s) => s.SessionType.ToString(), "SessionType"));
            // Formatted to the millisecond so that recordings made in the same second stay
            // distinct.
            groups.Add(CreateFilterGroupFromSessionSummaries(sessionSummaries, (ISessionSummary s) => s.TimeOfRecording.ToString("yyyy-MM-dd HH:mm:ss.fff"), "TimeOfRecording"));
            // Cast to int so the State group lists numbers rather than enum names.
            groups.Add(CreateFilterGroupFromSessionSummaries(sessionSummaries, (ISessionSummary s) => ((int)s.State).ToString(), "State"));
            return groups;
        }

        private IEnumerable<ISessionSummary> GetSessionSummaries(Expression expression, CancellationToken cancellationToken, IProgressSessionProcessingStatusUpdate progress)
        {
            try
            {
                return fileSessionService.LoadSessionSummariesForFolder(Path, false, expression, null, cancellationToken, progress);
            }
            catch (OperationCanceledException)
            {
                // Cancellation propagates to the caller; every other error is logged at debug
                // level and becomes an empty sequence, so a failed read looks the same as an empty
                // folder.
                throw;
            }
            catch (Exception ex)
            {
                logger.Debug($"Error retrieving session summaries from folder {Path}", ex);
            }
            return Enumerable.Empty<ISessionSummary>();
        }
    }
}
