// Working replacement for the session-data library: session manager, summaries and exceptions.
namespace MESL.SqlRace.Domain
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using MESL.SqlRace.Common;
    using MESL.SqlRace.Domain.Collections;
    using MESL.SqlRace.Domain.Constants;
    using SELNEVO.Core;

    public enum SortOrder
    {
        Ascending,
        Descending
    }

    public class FileSessionNotExistsException : Exception
    {
        public FileSessionNotExistsException(string fileName)
            : base($"The session file '{fileName}' does not exist.")
        {
            this.FileName = fileName;
        }

        public string FileName { get; }
    }

    public class SessionLoaderNotExistsException : Exception
    {
        public SessionLoaderNotExistsException(string fileName)
            : base($"No loader reads the file '{fileName}'.")
        {
            this.FileName = fileName;
        }

        public string FileName { get; }
    }

    public interface ISessionSummary
    {
        SessionKey Key { get; }

        string Identifier { get; }

        string SessionType { get; }

        long StartTime { get; }

        long EndTime { get; }

        SessionState State { get; }

        DateTime TimeOfRecording { get; }

        string VersionUsedToRecord { get; }

        string FileSessionPath { get; }

        IList<Lap> Laps { get; }

        IList<SessionDataItem> Items { get; }

        IEnumerable<SessionKey> Associates { get; }

        IList<ExtendedAssociate> ExtendedAssociates { get; }

        string GetConnectionString();

        void AddOrUpdateSessionDataItem(SessionDataItem item);
    }

    /// <summary>What a store knows about a session without loading it; item changes are written back to the store.</summary>
    public class SessionSummary : ISessionSummary
    {
        private readonly string connectionString;

        internal SessionSummary(SessionKey key, string identifier, string sessionType, DateTime timeOfRecording, long startTime, long endTime, SessionState state, string version, string connectionString)
        {
            this.Key = key;
            this.Identifier = identifier;
            this.SessionType = sessionType;
            this.TimeOfRecording = timeOfRecording;
            this.StartTime = startTime;
            this.EndTime = endTime;
            this.State = state;
            this.VersionUsedToRecord = version;
            this.connectionString = connectionString;
            this.ItemList.ItemRemoved += _ => this.SaveItems();
        }

        internal static SessionSummary FromSession(Session session)
        {
            var summary = new SessionSummary(session.Key, session.Identifier, session.SessionType, session.TimeOfRecording, session.StartTime, session.EndTime,
                session.State, SessionStore.SchemaVersion, session.ConnectionString);
            summary.ItemList.Load(session.Items.ToList());
            summary.LapList.AddRange(session.LapCollection);
            summary.AssociateList.AddRange(session.Associates);
            summary.ExtendedAssociateList.AddRange(session.ExtendedAssociates);
            summary.LiveSession = session;
            return summary;
        }

        public SessionKey Key { get; }

        public string Identifier { get; }

        public string SessionType { get; }

        public long StartTime { get; }

        public long EndTime { get; }

        public SessionState State { get; }

        public DateTime TimeOfRecording { get; }

        public string VersionUsedToRecord { get; }

        public virtual string FileSessionPath => null;

        public IList<Lap> Laps => this.LapList;

        public IList<SessionDataItem> Items => this.ItemList;

        public IEnumerable<SessionKey> Associates => this.AssociateList;

        public IList<ExtendedAssociate> ExtendedAssociates => this.ExtendedAssociateList;

        internal ItemCollection<SessionDataItem> ItemList { get; } = new ItemCollection<SessionDataItem>();

        internal List<Lap> LapList { get; } = new List<Lap>();

        internal List<SessionKey> AssociateList { get; } = new List<SessionKey>();

        internal List<ExtendedAssociate> ExtendedAssociateList { get; } = new List<ExtendedAssociate>();

        internal Session LiveSession { get; set; }

        public string GetConnectionString() => this.LiveSession?.ConnectionString ?? this.connectionString;

        public void AddOrUpdateSessionDataItem(SessionDataItem item)
        {
            this.ItemList.Overwrite(item, i => i.Name == item.Name);
            this.LiveSession?.Items.Overwrite(item, i => i.Name == item.Name);
            this.SaveItems();
        }

        /// <summary>The value of a summary field or session item, by the names queries use.</summary>
        public object GetFieldValue(string name)
        {
            switch (name)
            {
                case QueryFields.Identifier: return this.Identifier;
                case QueryFields.SessionGuid:
                case QueryFields.SessionKey: return this.Key.ToString();
                case QueryFields.LapCount: return this.Laps.Count;
                case QueryFields.SessionStartDateTime:
                case QueryFields.TimeOfRecording: return this.TimeOfRecording;
                case QueryFields.SessionType: return this.SessionType;
                case QueryFields.State: return this.State.ToString();
                case QueryFields.StartTime: return this.StartTime;
                case QueryFields.EndTime: return this.EndTime;
                case QueryFields.FileSessionPath: return this.FileSessionPath;
            }

            return this.Items.FirstOrDefault(i => string.Equals(i.Name, name, StringComparison.OrdinalIgnoreCase))?.Value;
        }

        private void SaveItems()
        {
            var session = this.LiveSession;
            if (session != null)
            {
                session.Store?.SaveContent(session);
                return;
            }

            var store = SessionStore.For(this.connectionString);
            if (store != null && store.Exists)
            {
                store.SaveItems(this.Key, this.ItemList.ToList());
            }
        }
    }

    public class FileSessionSummary : SessionSummary
    {
        internal FileSessionSummary(SessionSummary summary, string fileSessionPath)
            : base(summary.Key, summary.Identifier, summary.SessionType, summary.TimeOfRecording, summary.StartTime, summary.EndTime, summary.State,
                summary.VersionUsedToRecord, summary.GetConnectionString())
        {
            this.FileSessionPath = fileSessionPath;
            this.ItemList.Load(summary.Items.ToList());
            this.LapList.AddRange(summary.Laps);
            this.AssociateList.AddRange(summary.Associates);
            this.ExtendedAssociateList.AddRange(summary.ExtendedAssociates);
        }

        public override string FileSessionPath { get; }
    }

    /// <summary>
    /// Creates, loads, finds, closes, exports and imports sessions. Open sessions are shared: loading
    /// a key that is already open returns the open session. Session created and closed events reach
    /// every manager.
    /// </summary>
    public class SessionManager
    {
        private static readonly Dictionary<SessionKey, (Session Session, int Users)> OpenSessions = new Dictionary<SessionKey, (Session, int)>();

        private static event EventHandler<SessionEventArgs> SessionEvents;

        private readonly EventHandler<SessionEventArgs> forward;

        protected SessionManager()
        {
            this.forward = (sender, args) => this.SessionEventOccurred?.Invoke(sender, args);
            SessionEvents += this.forward;
        }

        public event EventHandler<SessionEventArgs> SessionEventOccurred;

        public static SessionManager CreateSessionManager() => new SessionManager();

        public static string GetDatabaseVersion(string connectionString) => SessionStore.For(connectionString)?.GetVersion();

        internal static void Raise(object sender, SessionEventArgs args) => SessionEvents?.Invoke(sender, args);

        internal static IEnumerable<Session> AllOpenSessions()
        {
            lock (OpenSessions)
            {
                return OpenSessions.Values.Select(v => v.Session).ToList();
            }
        }

        internal static IEnumerable<Session> OpenSessionsFor(string connectionString)
        {
            lock (OpenSessions)
            {
                return OpenSessions.Values.Select(v => v.Session)
                                   .Where(s => string.Equals(s.ConnectionString, connectionString, StringComparison.OrdinalIgnoreCase))
                                   .ToList();
            }
        }

        public bool IsAvailable(string connectionString)
        {
            var store = SessionStore.For(connectionString);
            if (store == null)
            {
                return false;
            }

            try
            {
                if (!store.Exists)
                {
                    return Directory.Exists(Path.GetDirectoryName(store.FilePath));
                }

                using (store.Open(false))
                {
                    return true;
                }
            }
            catch (Exception exception)
            {
                Log.Warn(exception, "The session store cannot be opened: " + connectionString);
                return false;
            }
        }

        /// <summary>Creates a live session; it is stored when the connection string names a store.</summary>
        public IClientSession CreateSession(string connectionString, SessionKey key, string identifier, DateTime timeOfRecording, string sessionType)
        {
            var session = new Session(key, identifier, connectionString, sessionType, timeOfRecording)
            {
                Store = SessionStore.For(connectionString)
            };
            session.SetState(SessionState.Live);
            session.Store?.SaveHeader(session);
            Functions.FunctionManagerFactory.Current.PublishAll(session);
            lock (OpenSessions)
            {
                OpenSessions[key] = (session, 1);
            }

            Raise(this, new SessionEventArgs(SessionEventType.SessionCreated, key, null, new Dictionary<string, object> { { "Session", session } }));
            return new ClientSession(session, this);
        }

        public IClientSession Load(SessionKey key, string connectionString)
        {
            return new ClientSession(this.Open(key, connectionString), this);
        }

        public IClientSession Load(SessionKey key, string connectionString, IEnumerable<SessionKey> associates)
        {
            var session = this.Open(key, connectionString);
            foreach (var associate in associates ?? Enumerable.Empty<SessionKey>())
            {
                this.Open(associate, connectionString);
                session.AddAssociate(associate, true);
            }

            return new ClientSession(session, this);
        }

        public IClientSession Load(SessionKey key, string connectionString, IReadOnlyDictionary<SessionKey, string> associates)
        {
            var session = this.Open(key, connectionString);
            foreach (var associate in associates ?? new Dictionary<SessionKey, string>())
            {
                this.Open(associate.Key, associate.Value ?? connectionString);
                session.AddAssociate(associate.Key, true);
            }

            return new ClientSession(session, this);
        }

        internal Session Open(SessionKey key, string connectionString)
        {
            lock (OpenSessions)
            {
                if (OpenSessions.TryGetValue(key, out var open))
                {
                    OpenSessions[key] = (open.Session, open.Users + 1);
                    return open.Session;
                }
            }

            var store = SessionStore.For(connectionString);
            if (store == null)
            {
                throw new InvalidOperationException($"Session {key} is not open and '{connectionString}' names no session store.");
            }

            if (!store.Exists)
            {
                throw new FileSessionNotExistsException(store.FilePath);
            }

            var session = store.ReadSession(key, connectionString) ?? throw new InvalidOperationException($"Session {key} is not in '{store.FilePath}'.");
            lock (OpenSessions)
            {
                if (OpenSessions.TryGetValue(key, out var open))
                {
                    OpenSessions[key] = (open.Session, open.Users + 1);
                    return open.Session;
                }

                OpenSessions[key] = (session, 1);
            }

            return session;
        }

        /// <summary>Releases one user of the session; the last one ends a live session and writes it to its store.</summary>
        public void Close(IClientSession clientSession)
        {
            var session = clientSession?.Session;
            if (session == null)
            {
                return;
            }

            lock (OpenSessions)
            {
                if (!OpenSessions.TryGetValue(session.Key, out var open) || !ReferenceEquals(open.Session, session))
                {
                    return;
                }

                if (open.Users > 1)
                {
                    OpenSessions[session.Key] = (session, open.Users - 1);
                    return;
                }

                OpenSessions.Remove(session.Key);
            }

            if (session.State == SessionState.Live)
            {
                session.EndData();
                DeleteIfCached(session);
            }
            else if (session.IsConfigurationLoaded)
            {
                session.Store?.SaveContent(session);
            }

            session.SetState(SessionState.Closed);
            Raise(this, new SessionEventArgs(SessionEventType.SessionClosed, session.Key, null, new Dictionary<string, object> { { "Session", session } }));
        }

        /// <summary>A live session cached under the live session cache path is deleted when closed, if the settings ask so.</summary>
        private static void DeleteIfCached(Session session)
        {
            var settings = Database.SqliteConfigurationReaderWriter.GetSqliteConfigurationReaderWriter();
            if (session.Store == null || !settings.GetDeleteSessionOnClose())
            {
                return;
            }

            var cache = Path.GetFullPath(settings.GetLiveSessionCachePath());
            if (session.Store.FilePath.StartsWith(cache.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
            {
                session.Store.DeleteSession(session.Key);
            }
        }

        public IList<SessionSummary> FindBySessionItems(IList<SessionDataItem> items, string connectionString)
        {
            return this.Summaries(connectionString)
                       .Where(s => items == null || items.All(i => s.Items.Any(x => x.Name == i.Name && Equals(x.Value, i.Value))))
                       .ToList();
        }

        public SessionSummary FindSummaryBy(SessionKey key, string connectionString)
        {
            return this.Summaries(connectionString).FirstOrDefault(s => s.Key == key);
        }

        public IReadOnlyDictionary<string, List<string>> GetItemNamesAndValues(string connectionString)
        {
            return this.Summaries(connectionString)
                       .SelectMany(s => s.Items)
                       .GroupBy(i => i.Name)
                       .ToDictionary(g => g.Key, g => g.Select(i => Convert.ToString(i.Value, System.Globalization.CultureInfo.InvariantCulture)).Distinct().ToList());
        }

        public IList<string> GetSessionDataItemNames(string connectionString)
        {
            return this.Summaries(connectionString).SelectMany(s => s.Items).Select(i => i.Name).Distinct().ToList();
        }

        /// <summary>Indexes the session files of a folder into the index store the connection string names.</summary>
        public Task ReindexFolder(string folderPath, string connectionString, CancellationToken token)
        {
            return Task.Run(() => FileSessionIndex.For(connectionString).IndexFolder(folderPath, true, token), token);
        }

        /// <summary>Summaries of the stored sessions and of the open sessions on the same connection string.</summary>
        internal List<SessionSummary> Summaries(string connectionString)
        {
            var open = OpenSessionsFor(connectionString).ToList();
            var summaries = open.Select(SessionSummary.FromSession).ToList();
            var store = SessionStore.For(connectionString);
            if (store != null)
            {
                summaries.AddRange(store.ReadSummaries(connectionString).Where(s => open.All(o => o.Key != s.Key)));
            }

            // Session files indexed into the store are found through it as well.
            summaries.AddRange(FileSessionIndex.IndexedSummaries(connectionString).Where(s => summaries.All(o => o.Key != s.Key)).ToList());
            return summaries;
        }

        public FragmentedMemoryStream ExportSession(SessionKey key, string connectionString)
        {
            return this.ExportSessionWithCustomTime(connectionString, key, null, null, null, null, null, true, true, true, true, 0, null, null);
        }

        /// <summary>
        /// Copies the session (or the chosen parameters, laps and time range of it) into a new session
        /// file and returns the file's bytes; with a file path the file is kept there.
        /// </summary>
        public FragmentedMemoryStream ExportSessionWithCustomTime(
            string connectionString,
            SessionKey key,
            string filePath,
            IReadOnlyList<string> parametersToExport,
            IReadOnlyList<int> lapsToExport,
            long? customStartTime,
            long? customEndTime,
            bool exportEvents,
            bool exportErrors,
            bool exportMarkers,
            bool exportSessionConstants,
            uint consortiumId,
            string sessionIdentifier,
            Action<int> progress)
        {
            var source = this.Open(key, connectionString);
            try
            {
                source.LoadConfiguration();
                var temporary = filePath == null;
                var path = filePath ?? Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".ssn2");
                if (File.Exists(path))
                {
                    File.Delete(path);
                }

                SessionExporter.Export(source, path, parametersToExport, lapsToExport, customStartTime, customEndTime, exportEvents, exportErrors, exportMarkers,
                    exportSessionConstants, consortiumId, sessionIdentifier, progress);
                var stream = new FragmentedMemoryStream(File.ReadAllBytes(path));
                if (temporary)
                {
                    File.Delete(path);
                }

                return stream;
            }
            finally
            {
                this.Release(source);
            }
        }

        /// <summary>Reads an exported session file from the stream into the store; returns the imported session's key.</summary>
        public SessionKey ImportSession(string connectionString, Stream importStream, SessionKey key, Action<int> progress)
        {
            var store = SessionStore.For(connectionString) ?? throw new InvalidOperationException($"'{connectionString}' names no session store.");
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".ssn2");
            try
            {
                using (var file = File.Create(path))
                {
                    importStream.CopyTo(file);
                }

                progress?.Invoke(30);
                var sourceConnection = SessionStore.CreateConnectionString(path);
                var sourceStore = SessionStore.For(sourceConnection);
                var summary = sourceStore.ReadSummaries(sourceConnection).FirstOrDefault() ?? throw new InvalidDataException("The stream holds no session.");
                var imported = sourceStore.ReadSession(summary.Key, sourceConnection);
                imported.LoadConfiguration();
                progress?.Invoke(60);
                var targetKey = key == SessionKey.Empty ? summary.Key : key;
                SessionExporter.CopyInto(imported, store, targetKey, connectionString);
                progress?.Invoke(100);
                return targetKey;
            }
            finally
            {
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
            }
        }

        internal void Release(Session session)
        {
            lock (OpenSessions)
            {
                if (!OpenSessions.TryGetValue(session.Key, out var open) || !ReferenceEquals(open.Session, session))
                {
                    return;
                }

                if (open.Users > 1)
                {
                    OpenSessions[session.Key] = (session, open.Users - 1);
                }
                else
                {
                    OpenSessions.Remove(session.Key);
                }
            }
        }
    }
}

namespace MESL.SqlRace.Domain.Exceptions
{
    using System;

    public class SqlRaceTimeoutException : TimeoutException
    {
        public SqlRaceTimeoutException(string message, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }
}
