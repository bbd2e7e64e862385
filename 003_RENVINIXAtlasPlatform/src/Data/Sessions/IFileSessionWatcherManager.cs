namespace RENVINIX.Atlas.Platform.Data.Sessions;

internal interface IFileSessionWatcherManager
{
    /// <summary>
    /// Watches are held per root folder, and UnwatchFolder expects the same root path that was
    /// given here.
    /// </summary>
    void WatchFolder(string folderToIndex, bool processAssociates, bool processSubFolders);

    // The folder to unwatch should already be a root level folder that was watched.
    void UnwatchFolder(string folderToUnwatch);
}
