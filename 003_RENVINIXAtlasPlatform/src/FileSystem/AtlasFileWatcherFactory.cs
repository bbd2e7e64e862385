/*
 * Creates file watchers for callers and turns any failure while building one, such as an invalid
 * path or a null extension, into a logged error, an error signal and a false result instead of an
 * exception.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Extensions;

namespace RENVINIX.Atlas.Platform.FileSystem
{
    [ExcludeFromCodeCoverage]
    internal sealed class AtlasFileWatcherFactory : IAtlasFileWatcherFactory
    {
        private readonly ILogger logger;
        private readonly ISignalBus signalBus;

        public AtlasFileWatcherFactory(ILogger logger, ISignalBus signalBus)
        {
            this.logger = logger;
            this.signalBus = signalBus;
        }

        public bool TryCreate(string path, string extension, Action<object, FileSystemEventArgs> fileSystemEventHandler, out IDisposable fileWatcher)
        {
            try
            {
                fileWatcher = new AtlasFileWatcher(path, extension, fileSystemEventHandler);
                return true;
            }
            catch (Exception exception)
            {
                logger.Error(exception.Message);
                signalBus.SendErrorMessage(exception.Message);
                // On failure the out value is null; on success the caller owns the returned
                // watcher and must dispose it to stop the events.
                fileWatcher = null;
                return false;
            }
        }
    }
}
