/*
 * Watches a directory tree for files with one extension and forwards created, changed, deleted and
 * renamed events to a single caller callback. The constructor builds the filter, subscribes the
 * handlers and starts raising events. Dispose stops raising, removes the same delegate instances
 * and releases the watcher. Created events are held back until the new file can be opened for
 * reading, so the callback does not get a file that is still being written.
 */
using System;
using System.IO;
using System.Threading;

namespace RENVINIX.Atlas.Platform.FileSystem
{
    internal sealed class AtlasFileWatcher : IDisposable
    {
        private readonly FileSystemWatcher fileSystemWatcher;
        /// <summary>
        /// Kept in fields so that Dispose can unsubscribe these exact delegate instances; a new
        /// lambda written there would not match and would stay attached.
        /// </summary>
        private readonly FileSystemEventHandler folderChangedEventHandler;
        private readonly RenamedEventHandler renamedEventHandler;

        internal AtlasFileWatcher(string path, string extension, Action<object, FileSystemEventArgs> fileSystemEventHandler)
        {
            folderChangedEventHandler = (sender, args) =>
            {
                fileSystemEventHandler(sender, args);
            };

            // Renames reach the callback as RenamedEventArgs, which derives from
            // FileSystemEventArgs, so the callback can cast it to read the old name.
            renamedEventHandler = (sender, args) =>
            {
                fileSystemEventHandler(sender, args);
            };

            fileSystemWatcher = new FileSystemWatcher()
            {
                Filter = "*" + (extension.StartsWith(".") ? extension : "." + extension),
                Path = path,
                IncludeSubdirectories = true,
                NotifyFilter = NotifyFilters.FileName
                                | NotifyFilters.DirectoryName
                                | NotifyFilters.Attributes
                                | NotifyFilters.Size
                                | NotifyFilters.LastWrite
                                | NotifyFilters.LastAccess
                                | NotifyFilters.CreationTime
                                | NotifyFilters.Security
            };

            fileSystemWatcher.Created += FileSystemWatcherCreated;
            fileSystemWatcher.Changed += folderChangedEventHandler;
            fileSystemWatcher.Deleted += folderChangedEventHandler;
            fileSystemWatcher.Renamed += renamedEventHandler;
            fileSystemWatcher.EnableRaisingEvents = true;
        }

        public void Dispose()
        {
            // Events are disabled first so no new ones arrive, and so a created handler that is
            // still polling skips forwarding at its final check.
            fileSystemWatcher.EnableRaisingEvents = false;
            fileSystemWatcher.Changed -= folderChangedEventHandler;
            fileSystemWatcher.Created -= FileSystemWatcherCreated;
            fileSystemWatcher.Deleted -= folderChangedEventHandler;
            fileSystemWatcher.Renamed -= renamedEventHandler;
            fileSystemWatcher.Dispose();
        }

        private void FileSystemWatcherCreated(object sender, FileSystemEventArgs e)
        {
            var waitingForCheck = true;
            while (waitingForCheck)
            {
                try
                {
                    using (File.OpenRead(e.FullPath)) { waitingForCheck = false; };
                }
                catch
                {
                    if (!File.Exists(e.FullPath))
                    {
                        return;
                    }

                    // The handler polls every 100 ms until the file opens, and the sleep blocks
                    // the thread that raised the event; if the file disappears in the meantime, it
                    // returns without notifying.
                    Thread.Sleep(100);
                }
            }

            if (fileSystemWatcher.EnableRaisingEvents)
            {
                folderChangedEventHandler(sender, e);
            }
        }
    }
}
