/*
 * Tests folder watching and reindexing against real folders on disk. Each test writes session
 * files into a fresh folder and starts a watch or a reindex. It then waits for the file session
 * service to raise its Indexed or Deleted event for the expected path, and finally checks what a
 * folder data source lists. Next subscribes its handler as soon as it is called, so each call
 * comes before the write, delete or reindex it waits for. The first test removes its watch in a
 * finally block, and the third removes its watch through UnwatchFolder.
 */
namespace RENVINIX.Atlas.Tests.Platform.Data;

using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Configuration;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Search;
using RENVINIX.Atlas.Platform.Data.Sessions;

public sealed class FolderWatchTests
{
    /// <summary>
    /// Upper bound for each awaited event: once it passes, WaitAsync throws a TimeoutException, so
    /// the test fails instead of hanging.
    /// </summary>
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(20);
    /// <summary>
    /// Raises the FileSessionIndexed and FileSessionDeleted events that Next listens to; xUnit
    /// builds a new instance for each test, so this is resolved per test.
    /// </summary>
    private readonly IFileSessionService files = ProgramServices.Resolve<IFileSessionService>();

    /// <summary>
    /// Returns a task that completes with the first event whose Path equals path, ignoring case.
    /// When deleted is true it listens to FileSessionDeleted, otherwise to FileSessionIndexed.
    /// </summary>
    private Task<FileSessionEventArgs> Next(string path, bool deleted = false)
    {
        // RunContinuationsAsynchronously keeps the awaiting test code from running inline on the
        // thread that raises the service's event.
        var seen = new TaskCompletionSource<FileSessionEventArgs>(TaskCreationOptions.RunContinuationsAsynchronously);
        // Declared as null first so that the lambda below can refer to itself when it
        // unsubscribes.
        EventHandler<FileSessionEventArgs> handler = null;
        handler = (_, e) =>
        {
            // TrySetResult is true only for the first matching event, so the handler unsubscribes
            // once and ignores later events. Events for other paths are passed over.
            if (string.Equals(e.Path, path, StringComparison.OrdinalIgnoreCase) && seen.TrySetResult(e))
            {
                // Detaches from the same event that was chosen for the subscription below.
                if (deleted) this.files.FileSessionDeleted -= handler; else this.files.FileSessionIndexed -= handler;
            }
        };
        if (deleted) this.files.FileSessionDeleted += handler; else this.files.FileSessionIndexed += handler;
        // The timeout applies to this wait and not to the service's work.
        return seen.Task.WaitAsync(Wait);
    }

    /// <summary>
    /// Lists a folder's sessions through a new folder data source, with the same false and true
    /// flags as the WatchFolder call, an empty expression and a new progress status. A new source
    /// on each call reflects the index as it stands at that moment.
    /// </summary>
    private static async Task<IReadOnlyCollection<ISessionSummary>> Browse(string folder) =>
        await ProgramServices.Resolve<IDataSourceFactory>().CreateFolderDataSource("Runs", folder, false, true)
            .GetSessionSummariesAsync(Expression.Empty, CancellationToken.None, ProgramServices.Resolve<IProgressSessionProcessingStatusUpdateFactory>().Create());

    [Fact]
    public async Task AWatchedFolderIsIndexedAndItsNewAndDeletedSessionFilesAreFollowed()
    {
        // FileSessionWatcherService.WatchFolder first validates a Windows path; the watch below it runs here.
        var folder = SessionFiles.NewFolder();
        // The index holds .ssn files; a .ssn2 file (an SQLite store) is read from the folder itself.
        var first = Path.Combine(folder, "Run_1.ssn");
        var second = Path.Combine(Directory.CreateDirectory(Path.Combine(folder, "day2")).FullName, "Run_2.ssn");
        var firstKey = SessionFiles.Write(folder, "Run 1", first).Key;
        var storeKey = SessionFiles.Write(folder, "Run 0").Key;
        // Subscribed before WatchFolder so the event raised while the folder's existing files are
        // indexed cannot be missed.
        var indexed = this.Next(first);
        var watcher = ProgramServices.Resolve<IFileSessionWatcherManager>();
        watcher.WatchFolder(folder, false, true);
        try
        {
            // The file already present when the watch began gets indexed with the key it was
            // written under.
            Assert.Equal(firstKey, (await indexed).SessionKey);
            // Re-armed before the second file is written, because the first subscription has
            // already detached.
            indexed = this.Next(second);
            // The second file sits in the day2 subfolder, so it is indexed only if the watch
            // follows subfolders.
            var secondKey = SessionFiles.Write(folder, "Run 2", second).Key;
            Assert.Equal(secondKey, (await indexed).SessionKey);
            // Both sides are sorted by key text, so the comparison ignores listing order. The
            // store's key is listed even though no event was awaited for it.
            Assert.Equal(new[] { firstKey, secondKey, storeKey }.OrderBy(k => k.ToString()), (await Browse(folder)).Select(s => s.Key).OrderBy(k => k.ToString()));

            // Subscribed before the delete so the Deleted event is caught.
            var deleted = this.Next(first, true);
            File.Delete(first);
            Assert.Equal(firstKey, (await deleted).SessionKey);
            // The deleted file drops out of the listing, while the second run and the store
            // remain.
            Assert.Equal(new[] { secondKey, storeKey }.OrderBy(k => k.ToString()), (await Browse(folder)).Select(s => s.Key).OrderBy(k => k.ToString()));
        }
        finally
        {
            // Removed in finally so a failed assertion does not leave the folder watched.
            watcher.UnwatchFolder(folder);
        }
    }

    [Fact]
    public async Task ReindexingAFolderAddsItsNewSessionFilesAndDropsRemovedOnes()
    {
        // Covers reindexing without a watch: the connection string of the SQLite indexing cache is
        // passed straight to ReindexFolder.
        var folder = SessionFiles.NewFolder();
        var gone = Path.Combine(folder, "Gone.ssn");
        var goneKey = SessionFiles.Write(folder, "Gone", gone).Key;
        var index = ProgramServices.Resolve<IConnectionManager>().GetSqliteSessionIndexingCacheConnection().ConnectionString;
        var sessions = ProgramServices.Resolve<ISessionService>();
        // The first reindex sees only Gone.ssn, and no event is awaited for it.
        await sessions.ReindexFolder(folder, index, CancellationToken.None);
        Assert.Equal(new[] { goneKey }, (await Browse(folder)).Select(s => s.Key));

        var kept = Path.Combine(folder, "Kept.ssn");
        var keptKey = SessionFiles.Write(folder, "Kept", kept).Key;
        // Gone.ssn is removed from disk before the second reindex, so that reindex must drop it.
        File.Delete(gone);
        // Both subscriptions are made before the reindex that raises their events.
        var indexed = this.Next(kept);
        var deleted = this.Next(gone, true);
        await sessions.ReindexFolder(folder, index, CancellationToken.None);
        Assert.Equal(keptKey, (await indexed).SessionKey);
        Assert.Equal(goneKey, (await deleted).SessionKey);
        Assert.Equal(new[] { keptKey }, (await Browse(folder)).Select(s => s.Key));
        // A new source resolves each key to its summary; the kept key maps to its file path, and
        // the dropped key gives null.
        var source = ProgramServices.Resolve<IDataSourceFactory>().CreateFolderDataSource("Runs", folder, false, true);
        Assert.Equal(kept, source.GetSessionSummary(keptKey).FileSessionPath);
        Assert.Null(source.GetSessionSummary(goneKey));
    }

    [Fact]
    public async Task AFolderConfiguredForWatchingIsWatchedAtStartAndForgottenWhenUnwatched()
    {
        var folder = SessionFiles.NewFolder();
        var run = Path.Combine(folder, "Run.ssn");
        var runKey = SessionFiles.Write(folder, "Run", run).Key;
        // A GUID in "N" form (32 hex digits) keeps the name from colliding with configuration left
        // over from earlier runs.
        var name = "Runs " + Guid.NewGuid().ToString("N");
        // As FileSessionWatcherService writes a folder it was asked to watch.
        var settings = ProgramServices.Resolve<IConfigurationService>();
        // Three values sit under the folder's name: Folder, ProcessAssociates and
        // ProcessSubfolders, with the booleans stored as "False" and "True".
        settings.WriteInstanceValue("Indexing", "FoldersWatching", "Folders", name, "Folder", folder);
        settings.WriteInstanceValue("Indexing", "FoldersWatching", "Folders", name, "ProcessAssociates", false.ToString());
        settings.WriteInstanceValue("Indexing", "FoldersWatching", "Folders", name, "ProcessSubfolders", true.ToString());
        var service = ProgramServices.Resolve<IFileSessionWatcherService>();
        // Refresh reads the configuration, so FolderConnections then holds exactly one entry with
        // this name.
        service.Refresh();
        var source = Assert.Single(service.FolderConnections, f => f.FriendlyName == name);

        // Subscribed before watching starts, so the event for the file already in the folder is
        // caught.
        var indexed = this.Next(run);
        // As SqlRaceInitialiser does once the licensed core has started.
        service.StartWatchingAllConfiguredFolders();
        Assert.Equal(runKey, (await indexed).SessionKey);

        var removed = false;
        // The handler sets the flag during UnwatchFolder, because the flag is asserted right after
        // that call.
        service.FolderRemoved += (_, _) => removed = true;
        Assert.True(service.UnwatchFolder(source));
        Assert.True(removed);
        Assert.DoesNotContain(service.FolderConnections, f => f.FriendlyName == name);
        // Unwatching also deletes the folder's configuration entry, not just the in-memory
        // connection.
        Assert.False(settings.TryGetInstanceSettings("Indexing", "FoldersWatching", "Folders", name, out _));
    }

    [Fact]
    public void WatchingIsRefusedForAFolderWithoutANameOrThatIsNotThere()
    {
        var service = ProgramServices.Resolve<IFileSessionWatcherService>();
        var before = service.FolderConnections.Count;

        // A whitespace-only name counts as empty and is refused with that resource message, even
        // though the folder exists.
        Assert.False(service.WatchFolder(" ", SessionFiles.NewFolder(), false, true, out var message));
        Assert.Equal(RENVINIX.Atlas.Platform.Properties.PlatformResources.IndexedFolderFriendlyNameCanNotBeEmpty, message);
        // A Windows path, the form the rule takes, that names no folder.
        Assert.False(service.WatchFolder("Missing", @"C:\Runs\Missing", false, true, out message));
        // StartsWith, because the message begins with the FolderNotExists text.
        Assert.StartsWith(RENVINIX.Atlas.Platform.Properties.PlatformResources.FolderNotExists, message);
        // Refused requests add no folder connections.
        Assert.Equal(before, service.FolderConnections.Count);
    }
}
