/*
 * Wraps one FileSessionWatcher that is created lazily. InitialiseFileSessionWatcher builds it from
 * the connection string of the SQLite session indexing cache obtained from the connection manager.
 * WatchFolder and UnwatchFolder then pass folder paths straight to the watcher, so they need
 * initialisation first or they dereference null.
 */
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Platform.Interfaces.Data.Adapters;
using MESL.SqlRace.Domain;

// ReSharper disable InconsistentNaming - having UDP names here is more readable
namespace RENVINIX.Atlas.Platform.Data.Adapters
{
    /// <summary>
    /// Adapter for the UtilityDataProcessing (UDP) FileSessionWatcher within MESL.SqlRace.Domain.
    /// </summary>
    internal sealed class FileSessionWatcherAdapter: IFileSessionWatcherAdapter
    {
        #region Fields

        /// <summary>
        /// Used only inside InitialiseFileSessionWatcher, to obtain the indexing cache connection
        /// string.
        /// </summary>
        private readonly IConnectionManager connectionManager;
        private FileSessionWatcher fileSessionWatcher;

        #endregion

        #region Constructors

        public FileSessionWatcherAdapter(IConnectionManager connectionManager)
        {
            this.connectionManager = connectionManager;
        }

        #endregion

        #region Methods

        public bool IsInitialised { get; set; }

        public void InitialiseFileSessionWatcher()
        {
            // Repeated calls keep the first watcher instead of creating another one over the same
            // cache.
            if (fileSessionWatcher != null)
            {
                return;
            }

            fileSessionWatcher = FileSessionWatcher.CreateFileSessionWatcher(connectionManager.GetSqliteSessionIndexingCacheConnection().ConnectionString);

            IsInitialised = true;
        }

        public void UnwatchFolder(string folderToUnwatch) { fileSessionWatcher.RemovePath(folderToUnwatch); }

        /// <summary>
        /// The watcher takes the subfolder flag before the associates flag, which is the reverse of
        /// this method's parameter order.
        /// </summary>
        public void WatchFolder(string folderToIndex, bool processAssociates, bool processSubFolders) { fileSessionWatcher.AddWatchPath(folderToIndex, processSubFolders, processAssociates); }

        #endregion
    }
}
