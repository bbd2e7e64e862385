/*
 * Forwards folder watch and unwatch requests unchanged to the watcher adapter, keeping no record
 * of its own of which folders are watched.
 */
using RENVINIX.Atlas.Platform.Interfaces.Data.Adapters;

namespace RENVINIX.Atlas.Platform.Data.Sessions;

internal sealed class FileSessionWatcherManager : IFileSessionWatcherManager
{
    private readonly IFileSessionWatcherAdapter fileSessionWatcherAdapter;

    public FileSessionWatcherManager(IFileSessionWatcherAdapter fileSessionWatcherAdapter)
    {
        this.fileSessionWatcherAdapter = fileSessionWatcherAdapter;
    }

    public void UnwatchFolder(string folderToUnwatch)
    {
        fileSessionWatcherAdapter.UnwatchFolder(folderToUnwatch);
    }

    /// <summary>
    /// Both flags pass through as given; their effect on associates and subfolders is decided by
    /// the adapter.
    /// </summary>
    public void WatchFolder(string folderToIndex, bool processAssociates, bool processSubFolders)
    {
        fileSessionWatcherAdapter.WatchFolder(folderToIndex, processAssociates, processSubFolders);
    }
}
