// Working replacement for the session-data library: session files, their index and the folder watcher.
namespace MESL.SqlRace.Domain
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Security.Cryptography;
    using System.Text;
    using System.Threading;
    using MESL.SqlRace.Common;
    using MESL.SqlRace.Domain.Query;
    using MESL.SqlRace.Domain.SessionProcessing;
    using Microsoft.Data.Sqlite;
    using SELNEVO.Core;

    /// <summary>
    /// The index of session files: an SQLite store, named by a connection string, that records for
    /// each indexed file its session key and last write time. Indexing raises the file session events.
    /// </summary>
    internal sealed class FileSessionIndex
    {
        private static readonly Dictionary<string, FileSessionIndex> Indexes = new Dictionary<string, FileSessionIndex>(StringComparer.OrdinalIgnoreCase);

        private readonly string filePath;
        private readonly object sync = new object();

        private FileSessionIndex(string filePath)
        {
            this.filePath = filePath;
        }

        public static FileSessionIndex For(string connectionString)
        {
            var path = SessionStore.GetDataSource(connectionString);
            if (string.IsNullOrWhiteSpace(path))
            {
                path = Path.Combine(Path.GetTempPath(), "session-file-index.db");
            }

            path = Path.GetFullPath(path);
            lock (Indexes)
            {
                if (!Indexes.TryGetValue(path, out var index))
                {
                    index = new FileSessionIndex(path);
                    Indexes[path] = index;
                }

                return index;
            }
        }

        private SqliteConnection Open()
        {
            var directory = Path.GetDirectoryName(this.filePath);
            if (!string.IsNullOrEmpty(directory))
            {
                Directory.CreateDirectory(directory);
            }

            var connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = this.filePath, Pooling = false }.ToString());
            connection.Open();
            using var command = connection.CreateCommand();
            command.CommandText = "CREATE TABLE IF NOT EXISTS file_index (path TEXT PRIMARY KEY, session_key TEXT, last_write INTEGER)";
            command.ExecuteNonQuery();
            return connection;
        }

        public Dictionary<string, (SessionKey Key, long LastWrite)> Entries()
        {
            lock (this.sync)
            {
                using var connection = this.Open();
                using var command = connection.CreateCommand();
                command.CommandText = "SELECT path, session_key, last_write FROM file_index";
                using var reader = command.ExecuteReader();
                var entries = new Dictionary<string, (SessionKey, long)>(StringComparer.OrdinalIgnoreCase);
                while (reader.Read())
                {
                    entries[reader.GetString(0)] = (new SessionKey(reader.GetString(1)), reader.GetInt64(2));
                }

                return entries;
            }
        }

        /// <summary>Adds or refreshes the file in the index and raises the indexed event; unreadable files raise the error event.</summary>
        public FileSessionSummary IndexFile(string path)
        {
            path = Path.GetFullPath(path);
            try
            {
                var summary = FileSessionManager.ReadFileSummary(path);
                if (summary == null)
                {
                    return null;
                }

                lock (this.sync)
                {
                    using var connection = this.Open();
                    using var command = connection.CreateCommand();
                    command.CommandText = "INSERT OR REPLACE INTO file_index (path, session_key, last_write) VALUES ($path, $key, $write)";
                    command.Parameters.AddWithValue("$path", path);
                    command.Parameters.AddWithValue("$key", summary.Key.ToString());
                    command.Parameters.AddWithValue("$write", File.GetLastWriteTimeUtc(path).Ticks);
                    command.ExecuteNonQuery();
                }

                FileSessionManager.Raise(new SessionEventArgs(SessionEventType.IndexFileSessionIndexed, summary.Key, path,
                    new Dictionary<string, object> { { "FileSessionSummary", summary } }));
                FileSessionManager.Raise(new SessionEventArgs(SessionEventType.IndexFileSessionCompleted, summary.Key, path));
                return summary;
            }
            catch (Exception exception)
            {
                Log.Warn(exception, "Indexing failed for " + path);
                FileSessionManager.Raise(new SessionEventArgs(SessionEventType.UpdateFileSessionIndexError, FileSessionManager.KeyFromPath(path), exception.Message));
                return null;
            }
        }

        public void RemoveFile(string path)
        {
            path = Path.GetFullPath(path);
            SessionKey key;
            lock (this.sync)
            {
                if (!this.Entries().TryGetValue(path, out var entry))
                {
                    return;
                }

                key = entry.Key;
                using var connection = this.Open();
                using var command = connection.CreateCommand();
                command.CommandText = "DELETE FROM file_index WHERE path = $path";
                command.Parameters.AddWithValue("$path", path);
                command.ExecuteNonQuery();
            }

            var summary = new FileSessionSummary(new SessionSummary(key, Path.GetFileNameWithoutExtension(path), null, File.GetLastWriteTime(path), 0, 0, SessionState.Historical, null,
                SessionStore.CreateConnectionString(path)), path);
            FileSessionManager.Raise(new SessionEventArgs(SessionEventType.IndexFileSessionDeletedInIndex, key, path,
                new Dictionary<string, object> { { "FileSessionSummary", summary } }));
        }

        /// <summary>The index and the file listings hold .ssn files; .ssn2 session files are SQLite stores that callers query directly.</summary>
        internal static bool IsIndexed(string path) => Path.GetExtension(path).Equals(".ssn", StringComparison.OrdinalIgnoreCase);

        /// <summary>Brings the index up to date with the session files of a folder: new and changed files are indexed, missing ones removed.</summary>
        public void IndexFolder(string folder, bool includeSubdirectories, CancellationToken token)
        {
            var files = FileSessionManager.SessionFilesIn(folder, includeSubdirectories).Where(IsIndexed).ToList();
            var entries = this.Entries();
            var total = files.Count;
            var done = 0;
            foreach (var file in files)
            {
                token.ThrowIfCancellationRequested();
                var full = Path.GetFullPath(file);
                if (!entries.TryGetValue(full, out var entry) || entry.LastWrite != File.GetLastWriteTimeUtc(full).Ticks)
                {
                    this.IndexFile(full);
                }

                done++;
                FileSessionManager.Raise(new SessionEventArgs(SessionEventType.UpdateFileSessionIndexProcessingUpdate, SessionKey.Empty, $"{done}/{total}"));
            }

            var root = Path.GetFullPath(folder);
            foreach (var stale in entries.Keys.Where(p => IsUnder(p, root, includeSubdirectories) && !File.Exists(p)).ToList())
            {
                this.RemoveFile(stale);
            }
        }

        /// <summary>The summaries of the session files indexed into a store; none when the store holds no index.</summary>
        public static IEnumerable<FileSessionSummary> IndexedSummaries(string connectionString)
        {
            var path = SessionStore.GetDataSource(connectionString);
            if (string.IsNullOrWhiteSpace(path) || !File.Exists(path))
            {
                return Enumerable.Empty<FileSessionSummary>();
            }

            using (var connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = path, Pooling = false, Mode = SqliteOpenMode.ReadOnly }.ToString()))
            {
                connection.Open();
                using var command = connection.CreateCommand();
                command.CommandText = "SELECT count(*) FROM sqlite_master WHERE type = 'table' AND name = 'file_index'";
                if (Convert.ToInt64(command.ExecuteScalar()) == 0)
                {
                    return Enumerable.Empty<FileSessionSummary>();
                }
            }

            return For(connectionString).Entries().Keys.Where(File.Exists).Select(file =>
            {
                try
                {
                    return FileSessionManager.ReadFileSummary(file);
                }
                catch (Exception exception)
                {
                    Log.Warn(exception, "Cannot read indexed session file " + file);
                    return null;
                }
            }).Where(s => s != null).ToList();
        }

        public IEnumerable<string> IndexedFilesIn(string folder, bool includeSubdirectories)
        {
            var root = Path.GetFullPath(folder);
            return this.Entries().Keys.Where(p => IsUnder(p, root, includeSubdirectories) && File.Exists(p)).ToList();
        }

        internal static bool IsUnder(string path, string folder, bool includeSubdirectories)
        {
            var directory = Path.GetDirectoryName(path) ?? string.Empty;
            var root = folder.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            return includeSubdirectories
                ? directory.Equals(root, StringComparison.OrdinalIgnoreCase) || directory.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase)
                : directory.Equals(root, StringComparison.OrdinalIgnoreCase);
        }
    }

    /// <summary>Opens session files (SQLite stores holding one session) and reads their summaries.</summary>
    public class FileSessionManager
    {
        private static readonly string[] SessionFileExtensions = { ".ssn2", ".ssn" };

        private static event EventHandler<SessionEventArgs> FileSessionEvents;

        protected FileSessionManager()
        {
            FileSessionEvents += (sender, args) => this.FileSessionEventOccurred?.Invoke(this, args);
        }

        public event EventHandler<SessionEventArgs> FileSessionEventOccurred;

        public static FileSessionManager CreateFileSessionManager() => new FileSessionManager();

        internal static void Raise(SessionEventArgs args) => FileSessionEvents?.Invoke(null, args);

        internal static SessionKey KeyFromPath(string path)
        {
            using var md5 = MD5.Create();
            return new SessionKey(new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(Path.GetFullPath(path).ToUpperInvariant()))));
        }

        internal static List<string> SessionFilesIn(string folder, bool includeSubdirectories)
        {
            if (!Directory.Exists(folder))
            {
                return new List<string>();
            }

            return Directory.EnumerateFiles(folder, "*.*", includeSubdirectories ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly)
                            .Where(FileSessionIndex.IsIndexed)
                            .ToList();
        }

        internal static FileSessionSummary ReadFileSummary(string path)
        {
            if (!File.Exists(path))
            {
                throw new FileSessionNotExistsException(path);
            }

            var connectionString = SessionStore.CreateConnectionString(path);
            var summary = SessionStore.For(connectionString).ReadSummaries(connectionString).FirstOrDefault();
            return summary == null ? null : new FileSessionSummary(summary, path);
        }

        public bool IsSessionFile(string path)
        {
            if (string.IsNullOrEmpty(path) || !SessionFileExtensions.Contains(Path.GetExtension(path), StringComparer.OrdinalIgnoreCase))
            {
                return false;
            }

            if (!File.Exists(path))
            {
                return true;
            }

            var header = new byte[16];
            using (var stream = File.OpenRead(path))
            {
                if (stream.Read(header, 0, header.Length) < header.Length)
                {
                    return false;
                }
            }

            return Encoding.ASCII.GetString(header, 0, 15) == "SQLite format 3";
        }

        /// <summary>The key of the session a file holds; for a file that holds none yet, a key derived from its path.</summary>
        public SessionKey ComputeGuidFor(string fileSessionPath)
        {
            try
            {
                return ReadFileSummary(fileSessionPath)?.Key ?? KeyFromPath(fileSessionPath);
            }
            catch (FileSessionNotExistsException)
            {
                return KeyFromPath(fileSessionPath);
            }
        }

        public IClientSession Load(string fileSession, List<string> associatesToLoad = null)
        {
            if (!File.Exists(fileSession))
            {
                throw new FileSessionNotExistsException(fileSession);
            }

            if (!this.IsSessionFile(fileSession))
            {
                throw new SessionLoaderNotExistsException(fileSession);
            }

            var summary = ReadFileSummary(fileSession) ?? throw new SessionLoaderNotExistsException(fileSession);
            var manager = SessionManager.CreateSessionManager();
            if (associatesToLoad == null || associatesToLoad.Count == 0)
            {
                return manager.Load(summary.Key, summary.GetConnectionString());
            }

            var associates = new Dictionary<SessionKey, string>();
            foreach (var associateFile in associatesToLoad.Where(File.Exists))
            {
                var associate = ReadFileSummary(associateFile);
                if (associate != null)
                {
                    associates[associate.Key] = associate.GetConnectionString();
                }
            }

            return manager.Load(summary.Key, summary.GetConnectionString(), associates);
        }

        public IEnumerable<SessionSummary> GetIndexedFileSessionFolder(string connectionString, string path, bool includeSubdirectories)
        {
            var index = FileSessionIndex.For(connectionString);
            foreach (var file in index.IndexedFilesIn(path, includeSubdirectories))
            {
                FileSessionSummary summary = null;
                try
                {
                    summary = ReadFileSummary(file);
                }
                catch (Exception exception)
                {
                    Log.Warn(exception, "Cannot read indexed session file " + file);
                }

                if (summary != null)
                {
                    yield return summary;
                }
            }
        }

        public IEnumerable<SessionSummary> LoadSessionSummariesForFiles(List<string> files, CancellationToken token, IProgress<SessionProcessingStatusUpdate> progress)
        {
            files = files.Where(FileSessionIndex.IsIndexed).ToList();
            var summaries = new List<SessionSummary>();
            var total = files.Count;
            for (var i = 0; i < total; i++)
            {
                token.ThrowIfCancellationRequested();
                try
                {
                    var summary = ReadFileSummary(files[i]);
                    if (summary != null)
                    {
                        summaries.Add(summary);
                    }
                }
                catch (Exception exception)
                {
                    Log.Warn(exception, "Cannot read session file " + files[i]);
                }

                progress?.Report(new SessionProcessingStatusLoadingUnprocessedSessions(i + 1, total));
            }

            return summaries;
        }

        public IEnumerable<SessionSummary> LoadSessionSummariesForPath(
            string folderPath,
            bool includeSubdirectories,
            IFilter filter = null,
            List<SortCriterion> orderBy = null,
            CancellationToken token = default,
            IProgress<SessionProcessingStatusUpdate> progress = null)
        {
            var files = SessionFilesIn(folderPath, includeSubdirectories);
            progress?.Report(new SessionProcessingStatusCalculatingSessionKeys(files.Count, files.Count));
            var summaries = this.LoadSessionSummariesForFiles(files, token, progress).Where(s => filter == null || filter.IsMatch(s));
            return QueryManager.Sort(summaries, orderBy).ToList();
        }
    }

    /// <summary>Watches folders for session files (FileSystemWatcher) and keeps the file index up to date.</summary>
    public class FileSessionWatcher : IDisposable
    {
        private readonly FileSessionIndex index;
        private readonly Dictionary<string, FileSystemWatcher> watchers = new Dictionary<string, FileSystemWatcher>(StringComparer.OrdinalIgnoreCase);

        private FileSessionWatcher(string connectionString)
        {
            this.index = FileSessionIndex.For(connectionString);
        }

        public static FileSessionWatcher CreateFileSessionWatcher(string connectionString) => new FileSessionWatcher(connectionString);

        public void AddWatchPath(string folder, bool processSubFolders, bool processAssociates)
        {
            var root = Path.GetFullPath(folder);
            lock (this.watchers)
            {
                if (this.watchers.ContainsKey(root) || !Directory.Exists(root))
                {
                    return;
                }

                var watcher = new FileSystemWatcher(root)
                {
                    IncludeSubdirectories = processSubFolders,
                    NotifyFilter = NotifyFilters.FileName | NotifyFilters.LastWrite | NotifyFilters.Size
                };
                watcher.Created += (s, e) => this.OnChanged(e.FullPath);
                watcher.Changed += (s, e) => this.OnChanged(e.FullPath);
                watcher.Deleted += (s, e) => this.OnDeleted(e.FullPath);
                watcher.Renamed += (s, e) =>
                {
                    this.OnDeleted(e.OldFullPath);
                    this.OnChanged(e.FullPath);
                };
                watcher.EnableRaisingEvents = true;
                this.watchers[root] = watcher;
            }

            System.Threading.Tasks.Task.Run(() =>
            {
                try
                {
                    this.index.IndexFolder(root, processSubFolders, CancellationToken.None);
                }
                catch (Exception exception)
                {
                    Log.Warn(exception, "Indexing failed for folder " + root);
                }
            });
        }

        public void RemovePath(string folder)
        {
            var root = Path.GetFullPath(folder);
            lock (this.watchers)
            {
                if (this.watchers.Remove(root, out var watcher))
                {
                    watcher.Dispose();
                }
            }
        }

        public void Dispose()
        {
            lock (this.watchers)
            {
                foreach (var watcher in this.watchers.Values)
                {
                    watcher.Dispose();
                }

                this.watchers.Clear();
            }
        }

        private void OnChanged(string path)
        {
            if (FileSessionIndex.IsIndexed(path) && File.Exists(path))
            {
                this.index.IndexFile(path);
            }
        }

        private void OnDeleted(string path)
        {
            if (FileSessionIndex.IsIndexed(path))
            {
                this.index.RemoveFile(path);
            }
        }
    }
}

namespace MESL.SqlRace.Domain.SessionProcessing
{
    /// <summary>Steps of reading a folder of session files; the values match the client's processing statuses.</summary>
    public enum SessionProcessingStatus
    {
        LoadingUnprocessedSessions = 2,
        RemovingStaleCacheEntries = 4,
        CachingNewSessionData = 6,
        CalculatingSessionKeysToProcess = 7
    }

    public class SessionProcessingStatusUpdate
    {
        public SessionProcessingStatusUpdate(SessionProcessingStatus status)
        {
            this.Status = status;
        }

        public SessionProcessingStatus Status { get; }
    }

    public abstract class SessionProcessingStatusCountUpdate : SessionProcessingStatusUpdate
    {
        protected SessionProcessingStatusCountUpdate(SessionProcessingStatus status, int numberOfFilesProcessed, int numberOfFilesToProcess)
            : base(status)
        {
            this.NumberOfFilesProcessed = numberOfFilesProcessed;
            this.NumberOfFilesToProcess = numberOfFilesToProcess;
        }

        public int NumberOfFilesProcessed { get; }

        public int NumberOfFilesToProcess { get; }
    }

    public class SessionProcessingStatusLoadingUnprocessedSessions : SessionProcessingStatusCountUpdate
    {
        public SessionProcessingStatusLoadingUnprocessedSessions(int numberOfFilesProcessed, int numberOfFilesToProcess)
            : base(SessionProcessingStatus.LoadingUnprocessedSessions, numberOfFilesProcessed, numberOfFilesToProcess)
        {
        }
    }

    public class SessionProcessingStatusCalculatingSessionKeys : SessionProcessingStatusCountUpdate
    {
        public SessionProcessingStatusCalculatingSessionKeys(int numberOfFilesProcessed, int numberOfFilesToProcess)
            : base(SessionProcessingStatus.CalculatingSessionKeysToProcess, numberOfFilesProcessed, numberOfFilesToProcess)
        {
        }
    }

    public class SessionProcessingStatusCachingNewSessions : SessionProcessingStatusCountUpdate
    {
        public SessionProcessingStatusCachingNewSessions(int numberOfFilesProcessed, int numberOfFilesToProcess)
            : base(SessionProcessingStatus.CachingNewSessionData, numberOfFilesProcessed, numberOfFilesToProcess)
        {
        }
    }

    public class SessionProcessingStatusRemovingStaleCacheEntries : SessionProcessingStatusCountUpdate
    {
        public SessionProcessingStatusRemovingStaleCacheEntries(int numberOfFilesProcessed, int numberOfFilesToProcess)
            : base(SessionProcessingStatus.RemovingStaleCacheEntries, numberOfFilesProcessed, numberOfFilesToProcess)
        {
        }
    }
}
