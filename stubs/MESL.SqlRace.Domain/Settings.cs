// Working replacement for the session-data library: persisted library settings, recorder databases and small services.
namespace MESL.SqlRace.Domain
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using Microsoft.Data.Sqlite;
    using SELNEVO.Core;

    /// <summary>
    /// The library's own settings, kept in an SQLite file (by default under the user's local
    /// application data; the SESSION_DATA_SETTINGS environment variable names another file).
    /// </summary>
    internal static class LibrarySettings
    {
        private static readonly object Sync = new object();

        public static string FilePath =>
            Environment.GetEnvironmentVariable("SESSION_DATA_SETTINGS") is { Length: > 0 } path
                ? path
                : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SessionData", "settings.db");

        /// <summary>The stored value, or null when there is none or the settings file cannot be read.</summary>
        public static string Get(string section, string name)
        {
            lock (Sync)
            {
                using var connection = TryOpen();
                if (connection == null)
                {
                    return null;
                }

                using var command = connection.CreateCommand();
                command.CommandText = "SELECT value FROM settings WHERE section = $section AND name = $name";
                command.Parameters.AddWithValue("$section", section);
                command.Parameters.AddWithValue("$name", name);
                return command.ExecuteScalar() as string;
            }
        }

        public static Dictionary<string, string> All(string section)
        {
            lock (Sync)
            {
                using var connection = TryOpen();
                if (connection == null)
                {
                    return new Dictionary<string, string>();
                }

                using var command = connection.CreateCommand();
                command.CommandText = "SELECT name, value FROM settings WHERE section = $section";
                command.Parameters.AddWithValue("$section", section);
                using var reader = command.ExecuteReader();
                var values = new Dictionary<string, string>();
                while (reader.Read())
                {
                    values[reader.GetString(0)] = reader.IsDBNull(1) ? null : reader.GetString(1);
                }

                return values;
            }
        }

        public static void Set(string section, string name, string value)
        {
            lock (Sync)
            {
                using var connection = Open();
                using var command = connection.CreateCommand();
                command.CommandText = "INSERT OR REPLACE INTO settings (section, name, value) VALUES ($section, $name, $value)";
                command.Parameters.AddWithValue("$section", section);
                command.Parameters.AddWithValue("$name", name);
                command.Parameters.AddWithValue("$value", (object)value ?? DBNull.Value);
                command.ExecuteNonQuery();
            }
        }

        public static bool Remove(string section, string name)
        {
            lock (Sync)
            {
                using var connection = Open();
                using var command = connection.CreateCommand();
                command.CommandText = "DELETE FROM settings WHERE section = $section AND name = $name";
                command.Parameters.AddWithValue("$section", section);
                command.Parameters.AddWithValue("$name", name);
                return command.ExecuteNonQuery() > 0;
            }
        }

        private static SqliteConnection TryOpen()
        {
            try
            {
                return Open();
            }
            catch (Exception exception) when (exception is IOException || exception is UnauthorizedAccessException || exception is SqliteException)
            {
                MESL.SqlRace.Common.Log.Warn(exception, "The library settings file cannot be opened: " + FilePath);
                return null;
            }
        }

        private static SqliteConnection Open()
        {
            var path = FilePath;
            var directory = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(directory))
            {
                Directory.CreateDirectory(directory);
            }

            var connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = path, Pooling = false }.ToString());
            connection.Open();
            using var command = connection.CreateCommand();
            command.CommandText = "CREATE TABLE IF NOT EXISTS settings (section TEXT, name TEXT, value TEXT, PRIMARY KEY (section, name))";
            command.ExecuteNonQuery();
            return connection;
        }
    }

    /// <summary>A database a recorder writes to.</summary>
    public class DbConfiguration
    {
        public DbConfiguration(Guid recorderId, DbEngine dbEngine, string dataSource, string connectionIdentifier, string connectionString, bool deleteSessionOnClose)
        {
            this.RecorderId = recorderId;
            this.DbEngine = dbEngine;
            this.DataSource = dataSource;
            this.ConnectionIdentifier = connectionIdentifier;
            this.ConnectionString = connectionString;
            this.DeleteSessionOnClose = deleteSessionOnClose;
        }

        public Guid RecorderId { get; }

        public DbEngine DbEngine { get; }

        public string DataSource { get; }

        public string ConnectionIdentifier { get; }

        public string ConnectionString { get; }

        public bool DeleteSessionOnClose { get; }
    }

    /// <summary>The recorders' databases, one per recorder, kept in the library settings.</summary>
    public class RecordersConfiguration
    {
        private const string Section = "recorders";
        private static readonly Lazy<RecordersConfiguration> Instance = new Lazy<RecordersConfiguration>(() => new RecordersConfiguration());

        private RecordersConfiguration()
        {
        }

        public event EventHandler<DbConfiguration> NewDatabaseAdded;

        public static RecordersConfiguration GetRecordersConfiguration() => Instance.Value;

        public void AddConfiguration(Guid recorderId, string dbEngine, string dataSource, string connectionIdentifier, string connectionString, bool deleteSessionOnClose)
        {
            var engine = Enum.TryParse<DbEngine>(dbEngine, true, out var parsed) ? parsed : DbEngine.Unknown;
            var configuration = new DbConfiguration(recorderId, engine, dataSource, connectionIdentifier, connectionString, deleteSessionOnClose);
            var isNew = LibrarySettings.Get(Section, recorderId.ToString()) == null;
            LibrarySettings.Set(Section, recorderId.ToString(), System.Text.Json.JsonSerializer.Serialize(configuration));
            if (isNew)
            {
                this.NewDatabaseAdded?.Invoke(this, configuration);
            }
        }

        public IEnumerable<DbConfiguration> GetAllConfigs()
        {
            return LibrarySettings.All(Section).Values
                                  .Select(json => System.Text.Json.JsonSerializer.Deserialize<DbConfiguration>(json))
                                  .ToList();
        }

        public void RemoveConfiguration(Guid recorderId)
        {
            LibrarySettings.Remove(Section, recorderId.ToString());
        }
    }

    public interface ISessionTransientMarkerService
    {
        void AddTransientMarker(SessionKey sessionKey, long markerStartTime, string label, string description);
    }

    /// <summary>Adds markers to open sessions that are shown but not stored.</summary>
    public static class SessionTransientMarkerServiceProvider
    {
        public static ISessionTransientMarkerService SessionTransientMarkerService() => new TransientMarkerService();

        private sealed class TransientMarkerService : ISessionTransientMarkerService
        {
            public void AddTransientMarker(SessionKey sessionKey, long markerStartTime, string label, string description)
            {
                var session = SessionManager.AllOpenSessions().FirstOrDefault(s => s.Key == sessionKey)
                              ?? throw new InvalidOperationException($"Session {sessionKey} is not open.");
                session.Markers.Add(new Marker(markerStartTime, null, label, Constants.MarkerTypes.Transient, description, null) { IsTransient = true });
            }
        }
    }
}

namespace MESL.SqlRace.Domain.Services
{
    using System;

    public interface IRootPathService
    {
        bool AddUpdateRootPathSetting(string connectionString, string rootPath);

        string GetRootPathStoredInDb(string connectionString);
    }

    /// <summary>The root path of a session store, kept in the store itself.</summary>
    public static class DbRootPathService
    {
        public static IRootPathService CreateRootPathService() => new RootPathService();

        private sealed class RootPathService : IRootPathService
        {
            public bool AddUpdateRootPathSetting(string connectionString, string rootPath)
            {
                var store = SessionStore.For(connectionString);
                if (store == null)
                {
                    return false;
                }

                store.SetInfo("root_path", rootPath);
                return true;
            }

            public string GetRootPathStoredInDb(string connectionString)
            {
                var store = SessionStore.For(connectionString);
                return store == null || !store.Exists ? null : store.GetInfo("root_path");
            }
        }
    }

    public interface IDistanceModeSettingService
    {
        void UpdateDistanceModeMapping(string parameterIdentifier);
    }

    public class ServicesFactory
    {
        public static ServicesFactory Instance { get; } = new ServicesFactory();

        public IDistanceModeSettingService CreateDistanceModeSettingService() => new DistanceModeSettingService();

        /// <summary>Keeps the parameter that distance mode maps time with.</summary>
        private sealed class DistanceModeSettingService : IDistanceModeSettingService
        {
            public void UpdateDistanceModeMapping(string parameterIdentifier)
            {
                if (string.IsNullOrWhiteSpace(parameterIdentifier))
                {
                    throw new ArgumentException("A parameter identifier is needed.", nameof(parameterIdentifier));
                }

                LibrarySettings.Set("distance", "parameter", parameterIdentifier);
            }
        }
    }
}

namespace MESL.SqlRace.Domain.Database
{
    using System;

    public interface ISqliteConfigurationReaderWriter
    {
        event EventHandler DeleteSessionOnCloseChanged;

        event EventHandler LiveSessionCachePathChanged;

        bool GetDeleteSessionOnClose();

        void SetDeleteSessionOnClose(bool deleteSessionOnClose);

        string GetLiveSessionCachePath();

        void SetLiveSessionCachePath(string path);
    }

    /// <summary>Where live sessions are cached as SQLite files, and whether they are deleted when closed.</summary>
    public class SqliteConfigurationReaderWriter : ISqliteConfigurationReaderWriter
    {
        private const string Section = "sqlite";
        private static readonly Lazy<SqliteConfigurationReaderWriter> Instance = new Lazy<SqliteConfigurationReaderWriter>(() => new SqliteConfigurationReaderWriter());

        private SqliteConfigurationReaderWriter()
        {
        }

        public event EventHandler DeleteSessionOnCloseChanged;

        public event EventHandler LiveSessionCachePathChanged;

        public static ISqliteConfigurationReaderWriter GetSqliteConfigurationReaderWriter() => Instance.Value;

        public bool GetDeleteSessionOnClose() => bool.TryParse(LibrarySettings.Get(Section, "delete_session_on_close"), out var value) && value;

        public void SetDeleteSessionOnClose(bool deleteSessionOnClose)
        {
            if (this.GetDeleteSessionOnClose() == deleteSessionOnClose)
            {
                return;
            }

            LibrarySettings.Set(Section, "delete_session_on_close", deleteSessionOnClose.ToString());
            this.DeleteSessionOnCloseChanged?.Invoke(this, EventArgs.Empty);
        }

        public string GetLiveSessionCachePath() =>
            LibrarySettings.Get(Section, "live_session_cache_path") ?? System.IO.Path.Combine(System.IO.Path.GetTempPath(), "LiveSessions");

        public void SetLiveSessionCachePath(string path)
        {
            if (this.GetLiveSessionCachePath() == path)
            {
                return;
            }

            LibrarySettings.Set(Section, "live_session_cache_path", path);
            this.LiveSessionCachePathChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}

namespace MESL.SqlRace.Domain.Events
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using MESL.SqlRace.Enumerators;
    using SELNEVO.Core;

    public interface ISessionEventService
    {
        void AddEvent(SessionKey sessionKey, int eventDefinitionId, long timestamp, IEnumerable<double> rawData);

        EventDefinition AddEventDefinition(SessionKey sessionKey, string description, EventPriorityType priority, string groupName, bool shouldPersist);
    }

    public static class EventsFactory
    {
        public static ISessionEventService CreateSessionEventService() => new SessionEventService();

        /// <summary>Adds event definitions and events to open sessions.</summary>
        private sealed class SessionEventService : ISessionEventService
        {
            public void AddEvent(SessionKey sessionKey, int eventDefinitionId, long timestamp, IEnumerable<double> rawData)
            {
                var session = Find(sessionKey);
                var definition = session.EventDefinitions.FirstOrDefault(d => d.EventDefinitionId == eventDefinitionId)
                                 ?? throw new ArgumentException($"Session {sessionKey} has no event definition {eventDefinitionId}.", nameof(eventDefinitionId));
                session.Events.AddEventData(eventDefinitionId, definition.GroupName, timestamp, rawData?.ToList() ?? new List<double>(), true, definition.Description);
            }

            /// <summary>Defines an event with the next free id; a transient definition is not stored with the session.</summary>
            public EventDefinition AddEventDefinition(SessionKey sessionKey, string description, EventPriorityType priority, string groupName, bool shouldPersist)
            {
                var session = Find(sessionKey);
                var existing = session.EventDefinitions.FirstOrDefault(d => d.GroupName == groupName && d.Description == description);
                if (existing != null)
                {
                    return existing;
                }

                var id = session.EventDefinitions.Select(d => d.EventDefinitionId).DefaultIfEmpty(0).Max() + 1;
                var definition = new EventDefinition(id, description, priority, new List<string>(), groupName);
                var set = shouldPersist ? session.CreateConfiguration() : session.CreateTransientConfiguration();
                set.AddEventDefinitions(new[] { definition });
                set.Commit();
                return definition;
            }

            private static Session Find(SessionKey sessionKey) =>
                SessionManager.AllOpenSessions().FirstOrDefault(s => s.Key == sessionKey) ?? throw new InvalidOperationException($"Session {sessionKey} is not open.");
        }
    }
}
