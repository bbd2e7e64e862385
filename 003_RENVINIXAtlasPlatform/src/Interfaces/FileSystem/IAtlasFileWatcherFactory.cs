using System;
using System.IO;

namespace RENVINIX.Atlas.Api
{
    public interface IAtlasFileWatcherFactory
    {
        /// <summary>
        /// Watches the folder for files with the extension; false when the watcher cannot be made.
        /// </summary>
        bool TryCreate(string path, string extension, Action<object, FileSystemEventArgs> fileSystemEventHandler, out IDisposable fileWatcher);
    }
}
