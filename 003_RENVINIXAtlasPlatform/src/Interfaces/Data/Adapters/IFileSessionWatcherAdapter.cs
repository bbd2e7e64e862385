namespace RENVINIX.Atlas.Platform.Interfaces.Data.Adapters
{
    /// <summary>
    /// Adapter to SqlRace's FileSessionWatcher.
    /// </summary>
    interface IFileSessionWatcherAdapter
    {
        /// <summary>
        /// Whether the watcher has been initialised.
        /// </summary>
        bool IsInitialised { set; get; }

        /// <summary>
        /// Initialise the watcher - required before watching any local folders.
        /// </summary>
        void InitialiseFileSessionWatcher();

        /// <summary>
        /// Stop watching a previously watched folder.
        /// </summary>
        /// <param name="folderToUnwatch"></param>
        void UnwatchFolder(string folderToUnwatch);

        /// <summary>
        /// Begin watching a folder and automatically index new session folders as they are detected.
        /// </summary>
        /// <param name="folderToIndex"></param>
        /// <param name="processAssociates">Whether to process associates found in detected folders.</param>
        /// <param name="processSubFolders">Whether to recursively watch subdirectories of the watched folder.</param>
        void WatchFolder(string folderToIndex, bool processAssociates, bool processSubFolders);
    }
}
