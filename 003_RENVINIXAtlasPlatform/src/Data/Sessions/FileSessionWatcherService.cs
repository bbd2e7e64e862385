/*
 * Keeps a lock-guarded dictionary of watched folder data sources, keyed by friendly name, in step
 * with the "Indexing/FoldersWatching/Folders" configuration instances and with the watcher
 * manager. Adding a folder runs Validate and then WatchFolderInternal, which starts the manager's
 * watch, writes the settings, updates the dictionary and raises FolderAdded. Removing one runs the
 * same steps in the same order: manager, settings, dictionary, event.
 * StartWatchingAllConfiguredFolders acts only on its first call: it re-watches every configured
 * folder on a background task and starts a loop that refreshes the connection state of checked
 * folders until disposal cancels it. Refresh rebuilds the dictionary from configuration alone and
 * does not call the manager.
 */
namespace RENVINIX.Atlas.Platform.Data.Sessions
{
    using RENVINIX.Atlas.Api.Configuration;
    using RENVINIX.Atlas.Api.Core.Diagnostics;
    using RENVINIX.Atlas.Api.Core.Signals;
    using RENVINIX.Atlas.Api.Core.System;
    using RENVINIX.Atlas.Api.Data.DataSource;
    using RENVINIX.Atlas.Api.Data.Sessions;
    using RENVINIX.Atlas.Api.Extensions;
    using RENVINIX.Atlas.Platform.Properties;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Threading.Tasks;

    internal sealed class FileSessionWatcherService : DisposableBase, IFileSessionWatcherService
    {
        /// <summary>
        /// Maximum wait between connection-state passes, 10 000 ms or 10 s; the wait ends early
        /// when statusCheckSignal is set.
        /// </summary>
        private const int ConnectionMonitorIntervalMilliseconds = 10000;

        private readonly IConfigurationService configurationService;
        private readonly IDataSourceFactory dataSourceFactory;
        private readonly IFileSessionWatcherManager fileSessionWatcherManager;
        private readonly Api.IFileSystemProvider fileSystemProvider;
        private readonly ILogger logger;
        /// <summary>
        /// Keys are friendly names, which are also the configuration instance names; every read and
        /// write of this dictionary happens under lockObj.
        /// </summary>
        private readonly Dictionary<string, IFolderDataSource> dataSources = new();
        private readonly object lockObj = new();
        private readonly Regex rootPathRegexValidator;
        private readonly ISignalBus signalBus;
        /// <summary>
        /// Only used to wake the monitoring loop early; StopStateMonitoring sets it so the loop
        /// sees cancellation without sitting out the rest of the 10 s wait.
        /// </summary>
        private readonly AutoResetEvent statusCheckSignal = new(false);
        /// <summary>
        /// Set to null by StopStateMonitoring after disposal; StartStateMonitoring creates a new
        /// one when it finds null.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource = new();
        /// <summary>
        /// Set by the first StartWatchingAllConfiguredFolders call so later calls return without
        /// starting a second set of background tasks.
        /// </summary>
        private bool initialised = false;

        public FileSessionWatcherService(
            IFileSessionWatcherManager fileSessionWatcher,
            IConfigurationService configurationService,
            IDataSourceFactory dataSourceFactory,
            Api.IFileSystemProvider fileSystemProvider,
            ISignalBus signalBus,
            ILogger logger)
        {
            fileSessionWatcherManager = fileSessionWatcher;
            this.configurationService = configurationService;
            this.dataSourceFactory = dataSourceFactory;
            this.fileSystemProvider = fileSystemProvider;
            this.signalBus = signalBus;
            this.logger = logger;

            // Accepts a drive letter such as "C:" or a leading backslash, followed by either one
            // backslash or one or more segments that each start with a backslash and a
            // non-backslash character and contain none of / : * ? < > " |. For example,
            // "C:\Data\Runs" and "\\server\share" match, while "C:\Data\" fails because its last
            // backslash starts no segment.
            rootPathRegexValidator = new Regex(@"^(([a-zA-Z]\:)|(\\))(\\{1}|((\\{1})[^\\]([^/:*?<>""|]*))+)$", RegexOptions.Compiled);
        }

        public event EventHandler FolderAdded;

        public event EventHandler FolderRemoved;

        public event EventHandler FolderUpdated;

        public IReadOnlyCollection<IFolderDataSource> FolderConnections
        {
            get
            {
                lock (lockObj)
                {
                    // Copies the values under the lock, so callers can enumerate the result
                    // without holding the lock and later changes do not show in it.
                    return dataSources.Values.ToList().AsReadOnly();
                }
            }
        }

        /// <summary>
        /// Refreshes the list of <see cref="FolderConnections"/> from configuration values.
        /// </summary>
        public void Refresh()
        {
            // Reads the folder list again from configuration, so whatever is stored there takes
            // precedence over the current dictionary.
            IDictionary<string, IFolderDataSource> indexedFolders = GetIndexedFolderInstances();

            // With no configured folders (or unreadable settings), every entry is dropped and
            // nothing is rebuilt.
            if (indexedFolders.Count <= 0)
            {
                lock (lockObj)
                {
                    dataSources.Clear();
                }

                return;
            }

            lock (lockObj)
            {
                // Entries whose key no longer names a configuration instance are removed; ToList
                // copies the keys first so the dictionary is not changed while it is being
                // enumerated.
                IList<string> keysRemove = dataSources.Keys.Where(key => !indexedFolders.Keys.Contains(key)).ToList();

                foreach (string key in keysRemove)
                {
                    dataSources.Remove(key);
                }
            }

            foreach (IFolderDataSource indexedFolder in indexedFolders.Values)
            {
                // Each configured folder is built again as a fresh data source, so existing
                // entries are replaced rather than kept.
                SaveToCollection(indexedFolder.Name, indexedFolder.Path, indexedFolder.ProcessAssociates, indexedFolder.ProcessSubfolders);
            }
        }

        public void StartWatchingAllConfiguredFolders()
        {
            if (initialised)
            {
                return;
            }

            initialised = true;
            // Both calls start background work and return at once; neither waits for the folders
            // to be watched.
            StartFolderWatching();
            StartStateMonitoring();
        }

        public bool UnwatchFolder(IFolderDataSource folderToUnwatch) =>
            UnwatchFolderInternal(folderToUnwatch, out _);

        public bool UnwatchFolder(IFolderDataSource folderToUnwatch, out string message) =>
            UnwatchFolderInternal(folderToUnwatch, out message);

        public bool UpdateFolder(IFolderDataSource folderToUpdate, string friendlyName, string path, bool processAssociates, bool processSubFolders, out string message)
        {
            // Passing folderToUpdate leaves it out of the duplicate checks, so a folder can keep
            // its own name or path.
            if (!Validate(folderToUpdate, friendlyName, path, processAssociates, processSubFolders, out message))
            {
                logger.Error(message);

                return false;
            }

            // notify is false here and in the next step, so subscribers get a single FolderUpdated
            // instead of a removal followed by an addition.
            if (!UnwatchFolderInternal(folderToUpdate, out message, false))
            {
                logger.Error(message);

                return false;
            }

            // If this step fails, the old folder is already gone from the manager, the settings
            // and the dictionary, and it stays removed.
            if (!WatchFolderInternal(friendlyName, path, processAssociates, processSubFolders, out message, false))
            {
                logger.Error(message);

                return false;
            }

            FolderUpdated?.Invoke(this, EventArgs.Empty);

            return true;
        }

        public bool Validate(string friendlyName, string path, bool processAssociates, bool processSubFolders, out string message) =>
            Validate(null, friendlyName, path, processAssociates, processSubFolders, out message);

        /// <summary>
        /// Checks run in a fixed order and the first failure sets the message. Each duplicate check
        /// leaves out the entry whose data-source key equals currentState's key; with a null
        /// currentState, entries are left out only if their own key is null.
        /// </summary>
        public bool Validate(IFolderDataSource currentState, string friendlyName, string path, bool processAssociates, bool processSubFolders, out string message)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                message = PlatformResources.IndexedFolderPathCanNotBeEmpty;

                return false;
            }

            if (string.IsNullOrWhiteSpace(friendlyName))
            {
                message = PlatformResources.IndexedFolderFriendlyNameCanNotBeEmpty;

                return false;
            }

            // Root drives are rejected here, before the regex, so a value like "C:\" that the
            // pattern would accept still fails.
            if (fileSystemProvider.IsRootDriveFolder(path))
            {
                message = PlatformResources.IndexedFolderCanNotBeRootDrive + $": {path}";

                return false;
            }

            if (!rootPathRegexValidator.IsMatch(path))
            {
                message = PlatformResources.IndexedFolderPathBadFormat + $": {path}";

                return false;
            }

            // Only this check reaches the disk through the provider; the earlier checks look only
            // at the text.
            if (!fileSystemProvider.FolderExists(path))
            {
                message = PlatformResources.FolderNotExists + $": {path}";

                return false;
            }

            // string.Equals is ordinal and case-sensitive, so "Runs" and "runs" count as different
            // names.
            if (FolderConnections.Where(x => x.GetDataSourceKey() != currentState?.GetDataSourceKey()).Any(x => x.FriendlyName.Equals(friendlyName)))
            {
                message = PlatformResources.IndexedFolderNameAlreadyUsed + $" : {friendlyName}";

                return false;
            }

            // Path equality is decided by the provider rather than by string comparison.
            if (FolderConnections.Where(x => x.GetDataSourceKey() != currentState?.GetDataSourceKey()).Any(x => fileSystemProvider.PathsAreEquals(x.Path, path)))
            {
                message = PlatformResources.FolderAlreadyIndexedMessage + $" : {path}";

                return false;
            }

            // Only existing folders that process subfolders are checked here; the new folder's own
            // processSubFolders value plays no part.
            if (FolderConnections.Where(x => x.GetDataSourceKey() != currentState?.GetDataSourceKey()).Any(x => x.ProcessSubfolders && fileSystemProvider.IsSubfolderOf(x.Path, path)))
            {
                message = PlatformResources.FolderAlreadySubfolderOfIndexedFolderMessage + $": {path}";

                return false;
            }

            // This check can fail only when the new folder processes subfolders, because the
            // lambda tests processSubFolders before each existing path.
            if (FolderConnections.Where(x => x.GetDataSourceKey() != currentState?.GetDataSourceKey()).Any(x => processSubFolders && fileSystemProvider.IsParentFolderOf(x.Path, path)))
            {
                message = PlatformResources.FolderAlreadyParentOfIndexedFolder + $" : {path}";

                return false;
            }

            message = string.Empty;

            return true;
        }

        public bool WatchFolder(string friendlyName, string path, bool processAssociates, bool processSubFolders) =>
            WatchFolder(friendlyName, path, processAssociates, processSubFolders, out _);

        public bool WatchFolder(string friendlyName, string path, bool processAssociates, bool processSubFolders, out string message)
        {
            if (!Validate(friendlyName, path, processAssociates, processSubFolders, out message))
            {
                logger.Error(message);
                return false;
            }

            if (!WatchFolderInternal(friendlyName, path, processAssociates, processSubFolders, out message))
            {
                logger.Error(message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Disposal stops the monitoring loop but does not unwatch folders in the manager.
        /// </summary>
        protected override void OnDisposeManagedResources()
        {
            StopStateMonitoring();
        }

        private IFolderDataSource CreateFolderDataSource(string friendlyName, string path, bool processAssociates, bool processSubFolders) =>
            dataSourceFactory?.CreateFolderDataSource(friendlyName, path, processAssociates, processSubFolders);

        /// <summary>
        /// Gets a list of all the indexed folders that have been configured.
        /// </summary>
        /// <returns>A list of <see cref="IFolderDataSource"/>.</returns>
        private IDictionary<string, IFolderDataSource> GetIndexedFolderInstances()
        {
            // Results are keyed by instance name, and that name is also used as the friendly name.
            // An instance whose settings cannot be read is skipped. A missing "Folder",
            // "ProcessAssociates" or "ProcessSubfolders" key throws KeyNotFoundException.
            // bool.Parse accepts only "True" or "False" (case-insensitive) and throws
            // FormatException on any other value.
            Dictionary<string, IFolderDataSource> sources = new();

            if (!configurationService.TryGetMultiInstanceSettings("Indexing", "FoldersWatching", "Folders", out IList<string> instances))
            {
                return sources;
            }

            foreach (string instance in instances)
            {
                if (configurationService.TryGetInstanceSettings("Indexing", "FoldersWatching", "Folders", instance, out IDictionary<string, string> settings))
                {
                    sources.Add(
                        instance,
                        CreateFolderDataSource(
                            instance,
                            settings["Folder"],
                            bool.Parse(settings["ProcessAssociates"]),
                            bool.Parse(settings["ProcessSubfolders"])));
                }
            }

            return sources;
        }

        /// <summary>
        /// Saves the folder configuration into the ui collection.
        /// </summary>
        /// <param name="friendlyName">Friendly name given by the user.</param>
        /// <param name="path">Absolute path representing the folder.</param>
        /// <param name="processAssociates">Process one file at a time.</param>
        /// <param name="processSubFolders">Triggers inspection of subfolders also.</param>
        private void SaveToCollection(string friendlyName, string path, bool processAssociates, bool processSubFolders)
        {
            IFolderDataSource dataSource = CreateFolderDataSource(friendlyName, path, processAssociates, processSubFolders);

            lock (lockObj)
            {
                // The entry is keyed by the new data source's FriendlyName, so a folder saved
                // again under the same name replaces the old entry.
                if (dataSources.ContainsKey(dataSource.FriendlyName))
                {
                    dataSources[dataSource.FriendlyName] = dataSource;
                }
                else
                {
                    dataSources.Add(dataSource.FriendlyName, dataSource);
                }
            }
        }

        /// <summary>
        /// Saves the folder configuration into the ATLAS settings file.
        /// </summary>
        /// <param name="friendlyName">Friendly name given by the user.</param>
        /// <param name="path">Absolute path representing the folder.</param>
        /// <param name="processAssociates">Process one file at a time.</param>
        /// <param name="processSubFolders">Triggers inspection of subfolders also.</param>
        private void SaveToSettings(string friendlyName, string path, bool processAssociates, bool processSubFolders)
        {
            // All three values go under the instance named by friendlyName; bool.ToString writes
            // "True" or "False", which bool.Parse in GetIndexedFolderInstances reads back.
            configurationService.WriteInstanceValue("Indexing", "FoldersWatching", "Folders", friendlyName, "Folder", path, true);
            configurationService.WriteInstanceValue("Indexing", "FoldersWatching", "Folders", friendlyName, "ProcessAssociates", processAssociates.ToString(), true);
            configurationService.WriteInstanceValue("Indexing", "FoldersWatching", "Folders", friendlyName, "ProcessSubfolders", processSubFolders.ToString(), true);
            // Saves only after all three values are written.
            configurationService.SaveChanges();
        }

        private void StartFolderWatching()
        {
            // Runs as a fire-and-forget task. The token only stops the task from starting if
            // cancellation was already requested, and Validate is not run on folders loaded from
            // configuration.
            Task.Run(() =>
            {
                IDictionary<string, IFolderDataSource> indexedFolders = GetIndexedFolderInstances();
                string message = string.Empty;

                if (indexedFolders.Count <= 0)
                {
                    return;
                }

                foreach (IFolderDataSource indexedFolder in indexedFolders.Values)
                {
                    try
                    {
                        // notify stays true, so FolderAdded is raised for each folder, and
                        // SaveToSettings writes back the values just read.
                        if (!WatchFolderInternal(indexedFolder.FriendlyName, indexedFolder.Path, indexedFolder.ProcessAssociates, indexedFolder.ProcessSubfolders, out message))
                        {
                            // A reported failure goes to the signal bus and is not logged here;
                            // the next folder is still tried.
                            signalBus.SendErrorMessage(message);
                        }
                    }
                    catch (Exception ex)
                    {
                        // WatchFolderInternal catches its own manager and settings errors, so this
                        // catch sees exceptions from SaveToCollection or a FolderAdded handler; it
                        // logs them and moves on to the next folder.
                        logger.Error(message, ex);
                    }
                }
            }, cancellationTokenSource.Token);
        }

        private void StartStateMonitoring()
        {
            if (cancellationTokenSource == null)
            {
                cancellationTokenSource = new CancellationTokenSource();
            }

            _ = Task.Run(async () =>
             {
                 // The token is read once, so the loop keeps watching the source that existed when
                 // the task started.
                 CancellationToken cancellationToken = cancellationTokenSource.Token;

                 while (true)
                 {
                     // Waits up to 10 s; StopStateMonitoring sets the signal to end the wait at
                     // once.
                     statusCheckSignal.WaitOne(ConnectionMonitorIntervalMilliseconds);

                     // Only checked sources are refreshed. TakeWhile stops starting new refreshes
                     // once cancellation is requested, and ToList makes the lazy Select call
                     // RefreshConnectionState on each source before anything is awaited, so the
                     // refreshes run at the same time.
                     List<Task> validationTasks = FolderConnections
                         .Where(source => source.IsChecked)
                         .TakeWhile(dataSource => !cancellationToken.IsCancellationRequested)
                         .Select(dataSource => dataSource.RefreshConnectionState(cancellationToken))
                         .ToList();

                     // On cancellation the loop ends here without awaiting refreshes that have
                     // already started.
                     if (cancellationToken.IsCancellationRequested)
                     {
                         break;
                     }

                     // A folder whose refresh fails is logged, and the loop goes on refreshing
                     // every checked folder at the next interval.
                     try
                     {
                         await Task.WhenAll(validationTasks);
                     }
                     catch (Exception ex)
                     {
                         logger.Error("Error refreshing the connection state of the watched folders", ex);
                     }
                 }
             }, cancellationTokenSource.Token);
        }

        private void StopStateMonitoring()
        {
            // Cancels first, then sets the event so the waiting loop wakes and sees the cancelled
            // token; only after that is the source disposed and cleared.
            cancellationTokenSource?.Cancel();
            statusCheckSignal?.Set();
            cancellationTokenSource?.Dispose();
            cancellationTokenSource = null;
        }

        /// <summary>
        /// Unwatch the provided folder and remove it from the application.
        /// </summary>
        /// <param name="folderToUnwatch">The folder to unwatch.</param>
        /// <returns>True if the unwatching was successful and the folder was removed.</returns>
        /// <param name="message">If validation fails, the error message. otherwice, string.Emply</param>
        /// <param name="notify">If True, It will send the event.</param>
        private bool UnwatchFolderInternal(IFolderDataSource folderToUnwatch, out string message, bool notify = true)
        {
            // Steps run in order: manager, then settings, then dictionary, then event. A failure
            // returns at once and earlier steps stay done, so a settings failure leaves the
            // manager no longer watching while the entry stays in the dictionary. The message
            // carries the full exception text.
            try
            {
                fileSessionWatcherManager.UnwatchFolder(folderToUnwatch.Path);
            }
            catch (Exception ex)
            {
                message = $"Error un-watching folder {folderToUnwatch.Path}, error: {ex}";

                return false;
            }

            try
            {
                configurationService.RemoveInstance("Indexing", "FoldersWatching", "Folders", folderToUnwatch.FriendlyName);
                configurationService.SaveChanges();
            }
            catch (Exception ex)
            {
                message = $"Error removing folder {folderToUnwatch.Path} from ATLAS settings, error: {ex}";

                return false;
            }

            // only remove from the live list once its successfully been saved
            lock (lockObj)
            {
                // Removal uses FriendlyName as the key; if no entry has that name, nothing is
                // removed and the call still succeeds.
                dataSources.Remove(folderToUnwatch.FriendlyName);
            }

            if (notify)
            {
                FolderRemoved?.Invoke(this, EventArgs.Empty);
            }

            message = string.Empty;

            return true;
        }

        /// <summary>
        /// Configures a new folder for watching and saves the configuration to the application settings.
        /// </summary>
        /// <param name="friendlyName">Friendly name given by the user.</param>
        /// <param name="path">Absolute path representing the folder.</param>
        /// <param name="processAssociates">Process one file at a time.</param>
        /// <param name="processSubFolders">Triggers inspection of subfolders also.</param>
        /// <param name="message">The error message.</param>
        /// <param name="notify">If True, It will send the event.</param>
        private bool WatchFolderInternal(string friendlyName, string path, bool processAssociates, bool processSubFolders, out string message, bool notify = true)
        {
            // Steps run in order: manager watch, then settings, then dictionary, then event. A
            // settings failure leaves the manager watching a folder that has no dictionary entry.
            try
            {
                fileSessionWatcherManager.WatchFolder(path, processAssociates, processSubFolders);
            }
            catch (Exception ex)
            {
                message = $"Error watching folder {friendlyName}:{path}, error: {ex}";

                return false;
            }

            try
            {
                SaveToSettings(friendlyName, path, processAssociates, processSubFolders);
            }
            catch (Exception ex)
            {
                message = $"Error adding folder {friendlyName}:{path} from ATLAS settings, error: {ex}";

                return false;
            }

            // only add to the UI list once its successfully been saved
            SaveToCollection(friendlyName, path, processAssociates, processSubFolders);
            // Callers that pass false, such as UpdateFolder, raise their own event instead.
            if (notify)
            {
                FolderAdded?.Invoke(this, EventArgs.Empty);
            }

            message = string.Empty;

            return true;
        }
    }
}
