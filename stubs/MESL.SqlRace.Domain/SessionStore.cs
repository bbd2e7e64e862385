// Working replacement for the session-data library: storage of sessions in SQLite files (parameterised SQL).
namespace MESL.SqlRace.Domain
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Text.Json;
    using MESL.SqlRace.Enumerators;
    using Microsoft.Data.Sqlite;
    using SELNEVO.Core;

    /// <summary>
    /// One SQLite file holding any number of sessions, named by a connection string such as
    /// "DbEngine=SQLite;Data Source=C:\data\run.ssn2;Pooling=false;". A connection string that names
    /// no data source (for example one starting with "Transient") has no store: its sessions live in memory.
    /// </summary>
    internal sealed class SessionStore
    {
        public const string SchemaVersion = "1.0";

        private const int SampleBatchSize = 5000;

        private static readonly Dictionary<string, SessionStore> Stores = new Dictionary<string, SessionStore>(StringComparer.OrdinalIgnoreCase);

        private readonly object writeLock = new object();
        private readonly List<(SessionKey Key, uint Channel, long Timestamp, double Value)> pendingSamples = new();
        private bool schemaReady;

        private SessionStore(string filePath)
        {
            this.FilePath = filePath;
        }

        public string FilePath { get; }

        /// <summary>The store a connection string names, or null when it names no SQLite file.</summary>
        public static SessionStore For(string connectionString)
        {
            var path = GetDataSource(connectionString);
            if (string.IsNullOrWhiteSpace(path))
            {
                return null;
            }

            path = Path.GetFullPath(path);
            lock (Stores)
            {
                if (!Stores.TryGetValue(path, out var store))
                {
                    store = new SessionStore(path);
                    Stores[path] = store;
                }

                return store;
            }
        }

        /// <summary>The SQLite file a connection string names; null for one that names no file or another database engine.</summary>
        public static string GetDataSource(string connectionString)
        {
            if (string.IsNullOrWhiteSpace(connectionString))
            {
                return null;
            }

            var parts = connectionString.Split(';').Select(p => p.Split(new[] { '=' }, 2)).Where(p => p.Length == 2)
                                        .Select(p => (Name: p[0].Trim().Replace(" ", string.Empty), Value: p[1].Trim())).ToList();
            var engine = parts.FirstOrDefault(p => p.Name.Equals("DbEngine", StringComparison.OrdinalIgnoreCase)).Value;
            if ((engine != null && !engine.Equals("SQLite", StringComparison.OrdinalIgnoreCase)) ||
                parts.Any(p => p.Name.Equals("InitialCatalog", StringComparison.OrdinalIgnoreCase) || p.Name.Equals("Database", StringComparison.OrdinalIgnoreCase)))
            {
                return null;
            }

            foreach (var part in connectionString.Split(';'))
            {
                var pair = part.Split(new[] { '=' }, 2);
                if (pair.Length != 2)
                {
                    continue;
                }

                var name = pair[0].Trim().Replace(" ", string.Empty);
                if (name.Equals("DataSource", StringComparison.OrdinalIgnoreCase) || name.Equals("Filename", StringComparison.OrdinalIgnoreCase))
                {
                    return pair[1].Trim().Trim('"');
                }
            }

            return null;
        }

        public static string CreateConnectionString(string filePath) => $"DbEngine=SQLite;Data Source={filePath};Pooling=false;";

        public bool Exists => File.Exists(this.FilePath);

        public SqliteConnection Open(bool create = true)
        {
            if (!create && !this.Exists)
            {
                throw new FileNotFoundException($"The session store '{this.FilePath}' does not exist.", this.FilePath);
            }

            var directory = Path.GetDirectoryName(this.FilePath);
            if (create && !string.IsNullOrEmpty(directory))
            {
                Directory.CreateDirectory(directory);
            }

            var builder = new SqliteConnectionStringBuilder
            {
                DataSource = this.FilePath,
                Mode = create ? SqliteOpenMode.ReadWriteCreate : SqliteOpenMode.ReadWrite,
                Pooling = false
            };
            var connection = new SqliteConnection(builder.ToString());
            connection.Open();
            if (!this.schemaReady)
            {
                this.EnsureSchema(connection);
                this.schemaReady = true;
            }

            return connection;
        }

        private void EnsureSchema(SqliteConnection connection)
        {
            Execute(connection, null, @"
CREATE TABLE IF NOT EXISTS store_info (name TEXT PRIMARY KEY, value TEXT);
CREATE TABLE IF NOT EXISTS sessions (session_key TEXT PRIMARY KEY, identifier TEXT, session_type TEXT, time_of_recording TEXT,
  start_time INTEGER, end_time INTEGER, state INTEGER, version TEXT, team_id INTEGER);
CREATE TABLE IF NOT EXISTS session_items (session_key TEXT, name TEXT, value_type TEXT, value TEXT);
CREATE TABLE IF NOT EXISTS parameter_groups (session_key TEXT, identifier TEXT, description TEXT);
CREATE TABLE IF NOT EXISTS application_groups (session_key TEXT, identifier TEXT, description TEXT, parameter_groups TEXT, start_position INTEGER, application_id INTEGER);
CREATE TABLE IF NOT EXISTS conversions (session_key TEXT, name TEXT, kind TEXT, units TEXT, format TEXT, data TEXT);
CREATE TABLE IF NOT EXISTS channels (session_key TEXT, id INTEGER, name TEXT, interval INTEGER, data_type INTEGER, data_source INTEGER, units TEXT, big_endian INTEGER);
CREATE TABLE IF NOT EXISTS parameters (session_key TEXT, identifier TEXT, name TEXT, description TEXT, data TEXT);
CREATE TABLE IF NOT EXISTS event_definitions (session_key TEXT, id INTEGER, description TEXT, priority INTEGER, conversions TEXT, group_name TEXT);
CREATE TABLE IF NOT EXISTS error_definitions (session_key TEXT, name TEXT, group_name TEXT, text TEXT, current_identifier TEXT, logged_identifier TEXT, bit INTEGER);
CREATE TABLE IF NOT EXISTS laps (session_key TEXT, lap_id INTEGER, start_time INTEGER, end_time INTEGER, number INTEGER, name TEXT, trigger_source INTEGER, count_for_fastest INTEGER);
CREATE TABLE IF NOT EXISTS events (session_key TEXT, definition_id INTEGER, group_name TEXT, timestamp INTEGER, raw_data TEXT, is_editable INTEGER, status_text TEXT);
CREATE TABLE IF NOT EXISTS errors (session_key TEXT, name TEXT, description TEXT, group_name TEXT, first_timestamp INTEGER, status_series TEXT);
CREATE TABLE IF NOT EXISTS markers (session_key TEXT, guid TEXT, start_time INTEGER, end_time INTEGER, label TEXT, marker_type TEXT, description TEXT, properties TEXT);
CREATE TABLE IF NOT EXISTS constants (session_key TEXT, name TEXT, value TEXT);
CREATE TABLE IF NOT EXISTS associates (session_key TEXT, associate_key TEXT, associate_group TEXT, version INTEGER, name TEXT);
CREATE TABLE IF NOT EXISTS can_data (session_key TEXT, bus_id INTEGER, can_id INTEGER, timestamp INTEGER, message BLOB, is_received INTEGER);
CREATE TABLE IF NOT EXISTS samples (session_key TEXT, channel_id INTEGER, timestamp INTEGER, value REAL);
CREATE INDEX IF NOT EXISTS samples_by_channel ON samples (session_key, channel_id, timestamp);
INSERT OR IGNORE INTO store_info (name, value) VALUES ('version', $version);",
                ("$version", SchemaVersion));
        }

        public void SetInfo(string name, string value)
        {
            lock (this.writeLock)
            {
                using var connection = this.Open();
                Execute(connection, null, "INSERT OR REPLACE INTO store_info (name, value) VALUES ($name, $value)", ("$name", name), ("$value", value));
            }
        }

        public string GetInfo(string name)
        {
            using var connection = this.Open(false);
            return Scalar(connection, "SELECT value FROM store_info WHERE name = $name", ("$name", name)) as string;
        }

        public string GetVersion()
        {
            using var connection = this.Open(false);
            return Scalar(connection, "SELECT value FROM store_info WHERE name = $name", ("$name", "version")) as string;
        }

        public void SaveHeader(Session session)
        {
            lock (this.writeLock)
            {
                using var connection = this.Open();
                using var transaction = connection.BeginTransaction();
                WriteHeader(connection, transaction, session);
                transaction.Commit();
            }
        }

        private static void WriteHeader(SqliteConnection connection, SqliteTransaction transaction, Session session)
        {
            Execute(connection, transaction, @"INSERT OR REPLACE INTO sessions (session_key, identifier, session_type, time_of_recording, start_time, end_time, state, version, team_id)
VALUES ($key, $identifier, $type, $time, $start, $end, $state, $version, $team)",
                ("$key", session.Key.ToString()),
                ("$identifier", session.Identifier),
                ("$type", session.SessionType),
                ("$time", session.TimeOfRecording.ToString("o", CultureInfo.InvariantCulture)),
                ("$start", session.StartTime),
                ("$end", session.EndTime),
                ("$state", (int)session.State),
                ("$version", SchemaVersion),
                ("$team", (long)session.TeamId));
        }

        public void QueueSample(Session session, uint channelId, long timestamp, double value)
        {
            bool flush;
            lock (this.pendingSamples)
            {
                this.pendingSamples.Add((session.Key, channelId, timestamp, value));
                flush = this.pendingSamples.Count >= SampleBatchSize;
            }

            if (flush)
            {
                this.FlushSamples();
            }
        }

        public void FlushSamples()
        {
            List<(SessionKey Key, uint Channel, long Timestamp, double Value)> batch;
            lock (this.pendingSamples)
            {
                if (this.pendingSamples.Count == 0)
                {
                    return;
                }

                batch = this.pendingSamples.ToList();
                this.pendingSamples.Clear();
            }

            lock (this.writeLock)
            {
                using var connection = this.Open();
                using var transaction = connection.BeginTransaction();
                using var command = connection.CreateCommand();
                command.Transaction = transaction;
                command.CommandText = "INSERT INTO samples (session_key, channel_id, timestamp, value) VALUES ($key, $channel, $time, $value)";
                var key = command.Parameters.Add("$key", SqliteType.Text);
                var channel = command.Parameters.Add("$channel", SqliteType.Integer);
                var time = command.Parameters.Add("$time", SqliteType.Integer);
                var value = command.Parameters.Add("$value", SqliteType.Real);
                foreach (var sample in batch)
                {
                    key.Value = sample.Key.ToString();
                    channel.Value = (long)sample.Channel;
                    time.Value = sample.Timestamp;
                    value.Value = sample.Value;
                    command.ExecuteNonQuery();
                }

                transaction.Commit();
            }
        }

        public void DeleteSamples(Session session, uint channelId)
        {
            lock (this.pendingSamples)
            {
                this.pendingSamples.RemoveAll(s => s.Key == session.Key && s.Channel == channelId);
            }

            lock (this.writeLock)
            {
                using var connection = this.Open();
                Execute(connection, null, "DELETE FROM samples WHERE session_key = $key AND channel_id = $channel",
                    ("$key", session.Key.ToString()), ("$channel", (long)channelId));
            }
        }

        public void SaveConfiguration(Session session)
        {
            lock (this.writeLock)
            {
                using var connection = this.Open();
                using var transaction = connection.BeginTransaction();
                WriteHeader(connection, transaction, session);
                WriteConfiguration(connection, transaction, session);
                transaction.Commit();
            }
        }

        public void SaveLaps(Session session)
        {
            lock (this.writeLock)
            {
                using var connection = this.Open();
                using var transaction = connection.BeginTransaction();
                WriteLaps(connection, transaction, session);
                transaction.Commit();
            }
        }

        /// <summary>Writes everything the session holds, replacing what the store had for it.</summary>
        public void SaveContent(Session session)
        {
            this.FlushSamples();
            lock (this.writeLock)
            {
                using var connection = this.Open();
                using var transaction = connection.BeginTransaction();
                WriteHeader(connection, transaction, session);
                WriteConfiguration(connection, transaction, session);
                WriteLaps(connection, transaction, session);
                var key = session.Key.ToString();
                foreach (var table in new[] { "session_items", "events", "errors", "markers", "constants", "associates", "can_data" })
                {
                    Execute(connection, transaction, $"DELETE FROM {table} WHERE session_key = $key", ("$key", key));
                }

                foreach (var item in session.Items)
                {
                    var (type, text) = EncodeValue(item.Value);
                    Execute(connection, transaction, "INSERT INTO session_items (session_key, name, value_type, value) VALUES ($key, $name, $type, $value)",
                        ("$key", key), ("$name", item.Name), ("$type", type), ("$value", text));
                }

                foreach (var e in session.Events)
                {
                    Execute(connection, transaction, "INSERT INTO events (session_key, definition_id, group_name, timestamp, raw_data, is_editable, status_text) VALUES ($key, $id, $group, $time, $raw, $editable, $status)",
                        ("$key", key), ("$id", e.EventDefinitionKey), ("$group", e.GroupName), ("$time", e.TimeStamp),
                        ("$raw", JsonSerializer.Serialize(e.RawData)), ("$editable", e.IsEditable ? 1 : 0), ("$status", e.StatusText));
                }

                foreach (var error in session.Errors)
                {
                    Execute(connection, transaction, "INSERT INTO errors (session_key, name, description, group_name, first_timestamp, status_series) VALUES ($key, $name, $description, $group, $time, $series)",
                        ("$key", key), ("$name", error.Name), ("$description", error.Description), ("$group", error.GroupName), ("$time", error.FirstOccurrenceTimestamp),
                        ("$series", error.TimestampAndStatusSeries == null ? null : JsonSerializer.Serialize(error.TimestampAndStatusSeries)));
                }

                foreach (var marker in session.Markers.Where(m => !m.IsTransient))
                {
                    Execute(connection, transaction, "INSERT INTO markers (session_key, guid, start_time, end_time, label, marker_type, description, properties) VALUES ($key, $guid, $start, $end, $label, $type, $description, $properties)",
                        ("$key", key), ("$guid", marker.MarkerGuid.ToString()), ("$start", marker.StartTimestamp), ("$end", marker.EndTimestamp),
                        ("$label", marker.Label), ("$type", marker.MarkerType), ("$description", marker.Description), ("$properties", JsonSerializer.Serialize(marker.Properties)));
                }

                foreach (var constant in session.Constants)
                {
                    var (_, text) = EncodeValue(constant.Value);
                    Execute(connection, transaction, "INSERT INTO constants (session_key, name, value) VALUES ($key, $name, $value)",
                        ("$key", key), ("$name", constant.Name), ("$value", text));
                }

                foreach (var associate in session.Associates)
                {
                    var extended = session.ExtendedAssociates.FirstOrDefault(a => a.SessionKey == associate);
                    Execute(connection, transaction, "INSERT INTO associates (session_key, associate_key, associate_group, version, name) VALUES ($key, $associate, $group, $version, $name)",
                        ("$key", key), ("$associate", associate.ToString()), ("$group", extended?.AssociateGroup), ("$version", extended?.Version ?? 0), ("$name", extended?.AssociatedName));
                }

                foreach (var can in session.CanData)
                {
                    Execute(connection, transaction, "INSERT INTO can_data (session_key, bus_id, can_id, timestamp, message, is_received) VALUES ($key, $bus, $can, $time, $message, $received)",
                        ("$key", key), ("$bus", (long)can.BusId), ("$can", (long)can.CanId), ("$time", can.Timestamp), ("$message", can.Message), ("$received", (long)can.IsReceived));
                }

                transaction.Commit();
            }
        }

        /// <summary>Replaces the stored items of a session.</summary>
        public void SaveItems(SessionKey key, IEnumerable<SessionDataItem> items)
        {
            lock (this.writeLock)
            {
                using var connection = this.Open(false);
                using var transaction = connection.BeginTransaction();
                Execute(connection, transaction, "DELETE FROM session_items WHERE session_key = $key", ("$key", key.ToString()));
                foreach (var item in items)
                {
                    var (type, text) = EncodeValue(item.Value);
                    Execute(connection, transaction, "INSERT INTO session_items (session_key, name, value_type, value) VALUES ($key, $name, $type, $value)",
                        ("$key", key.ToString()), ("$name", item.Name), ("$type", type), ("$value", text));
                }

                transaction.Commit();
            }
        }

        private static void WriteLaps(SqliteConnection connection, SqliteTransaction transaction, Session session)
        {
            var key = session.Key.ToString();
            Execute(connection, transaction, "DELETE FROM laps WHERE session_key = $key", ("$key", key));
            foreach (var lap in session.LapCollection)
            {
                Execute(connection, transaction, "INSERT INTO laps (session_key, lap_id, start_time, end_time, number, name, trigger_source, count_for_fastest) VALUES ($key, $id, $start, $end, $number, $name, $trigger, $fastest)",
                    ("$key", key), ("$id", lap.LapId), ("$start", lap.StartTime), ("$end", lap.EndTime), ("$number", (long)lap.Number),
                    ("$name", lap.Name), ("$trigger", (long)lap.TriggerSource), ("$fastest", lap.CountForFastestLap ? 1 : 0));
            }
        }

        private static void WriteConfiguration(SqliteConnection connection, SqliteTransaction transaction, Session session)
        {
            var key = session.Key.ToString();
            foreach (var table in new[] { "parameter_groups", "application_groups", "conversions", "channels", "parameters", "event_definitions", "error_definitions" })
            {
                Execute(connection, transaction, $"DELETE FROM {table} WHERE session_key = $key", ("$key", key));
            }

            foreach (var group in session.ParameterGroups)
            {
                Execute(connection, transaction, "INSERT INTO parameter_groups (session_key, identifier, description) VALUES ($key, $id, $description)",
                    ("$key", key), ("$id", group.Identifier), ("$description", group.Description));
            }

            foreach (var group in session.ApplicationGroups)
            {
                Execute(connection, transaction, "INSERT INTO application_groups (session_key, identifier, description, parameter_groups, start_position, application_id) VALUES ($key, $id, $description, $groups, $start, $app)",
                    ("$key", key), ("$id", group.Identifier), ("$description", group.Description), ("$groups", JsonSerializer.Serialize(group.ParameterGroupIdentifiers)),
                    ("$start", group.StartPosition), ("$app", group.ApplicationId.HasValue ? (long?)group.ApplicationId.Value : null));
            }

            foreach (var conversion in session.Conversions)
            {
                string kind, data;
                switch (conversion)
                {
                    case RationalConversion rational:
                        kind = "rational";
                        data = JsonSerializer.Serialize(rational.Coefficients);
                        break;
                    case TextConversion text:
                        kind = "text";
                        data = JsonSerializer.Serialize(new TextConversionData { Values = text.Values, StringValues = text.StringValues, DefaultValue = text.DefaultValue });
                        break;
                    default:
                        continue;
                }

                Execute(connection, transaction, "INSERT INTO conversions (session_key, name, kind, units, format, data) VALUES ($key, $name, $kind, $units, $format, $data)",
                    ("$key", key), ("$name", conversion.Name), ("$kind", kind), ("$units", conversion.Units), ("$format", conversion.FormatString), ("$data", data));
            }

            foreach (var channel in session.Channels.Where(c => !session.IsTransientChannel(c.Id)))
            {
                Execute(connection, transaction, "INSERT INTO channels (session_key, id, name, interval, data_type, data_source, units, big_endian) VALUES ($key, $id, $name, $interval, $type, $source, $units, $big)",
                    ("$key", key), ("$id", (long)channel.Id), ("$name", channel.Name), ("$interval", channel.Interval), ("$type", (int)channel.DataType),
                    ("$source", (int)channel.DataSource), ("$units", channel.Units), ("$big", channel.IsBigEndian ? 1 : 0));
            }

            foreach (var parameter in session.Parameters.OfType<ChannelBasedParameter>().Where(p => !p.ChannelIds.Any(session.IsTransientChannel)))
            {
                var data = ParameterData.From(parameter);
                Execute(connection, transaction, "INSERT INTO parameters (session_key, identifier, name, description, data) VALUES ($key, $id, $name, $description, $data)",
                    ("$key", key), ("$id", parameter.Identifier), ("$name", parameter.Name), ("$description", parameter.Description), ("$data", JsonSerializer.Serialize(data)));
            }

            foreach (var definition in session.EventDefinitions)
            {
                Execute(connection, transaction, "INSERT INTO event_definitions (session_key, id, description, priority, conversions, group_name) VALUES ($key, $id, $description, $priority, $conversions, $group)",
                    ("$key", key), ("$id", definition.EventDefinitionId), ("$description", definition.Description), ("$priority", (int)definition.Priority),
                    ("$conversions", JsonSerializer.Serialize(definition.ConversionFunctionNames)), ("$group", definition.GroupName));
            }

            foreach (var definition in session.ErrorDefinitions)
            {
                Execute(connection, transaction, "INSERT INTO error_definitions (session_key, name, group_name, text, current_identifier, logged_identifier, bit) VALUES ($key, $name, $group, $text, $current, $logged, $bit)",
                    ("$key", key), ("$name", definition.ErrorDefinitionName), ("$group", definition.Group), ("$text", definition.Text),
                    ("$current", definition.CurrentErrorIdentifier), ("$logged", definition.LoggedErrorIdentifier), ("$bit", definition.Bit));
            }
        }

        public bool DeleteSession(SessionKey key)
        {
            lock (this.writeLock)
            {
                using var connection = this.Open(false);
                using var transaction = connection.BeginTransaction();
                var removed = 0;
                foreach (var table in new[] { "sessions", "session_items", "parameter_groups", "application_groups", "conversions", "channels", "parameters", "event_definitions",
                             "error_definitions", "laps", "events", "errors", "markers", "constants", "associates", "can_data", "samples" })
                {
                    removed += Execute(connection, transaction, $"DELETE FROM {table} WHERE session_key = $key", ("$key", key.ToString()));
                }

                transaction.Commit();
                return removed > 0;
            }
        }

        /// <summary>Summaries of the sessions the store holds: header, items, laps and associates.</summary>
        public List<SessionSummary> ReadSummaries(string connectionString, SessionKey? onlyKey = null)
        {
            var summaries = new List<SessionSummary>();
            if (!this.Exists)
            {
                return summaries;
            }

            using var connection = this.Open(false);
            using (var command = connection.CreateCommand())
            {
                command.CommandText = "SELECT session_key, identifier, session_type, time_of_recording, start_time, end_time, state, version FROM sessions"
                                      + (onlyKey.HasValue ? " WHERE session_key = $key" : string.Empty);
                if (onlyKey.HasValue)
                {
                    command.Parameters.AddWithValue("$key", onlyKey.Value.ToString());
                }

                using var reader = command.ExecuteReader();
                while (reader.Read())
                {
                    summaries.Add(new SessionSummary(
                        new SessionKey(reader.GetString(0)),
                        reader.IsDBNull(1) ? null : reader.GetString(1),
                        reader.IsDBNull(2) ? null : reader.GetString(2),
                        DateTime.Parse(reader.GetString(3), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind),
                        reader.GetInt64(4),
                        reader.GetInt64(5),
                        (SessionState)reader.GetInt32(6),
                        reader.IsDBNull(7) ? null : reader.GetString(7),
                        connectionString));
                }
            }

            foreach (var summary in summaries)
            {
                var key = summary.Key.ToString();
                summary.ItemList.Load(ReadItems(connection, key).ToList());
                summary.LapList.AddRange(ReadLaps(connection, key, summary.Key));
                foreach (var associate in ReadAssociates(connection, key))
                {
                    summary.AssociateList.Add(associate.SessionKey);
                    summary.ExtendedAssociateList.Add(associate);
                }
            }

            return summaries;
        }

        /// <summary>Builds a session from the store's header and summary content; the rest loads on <see cref="Session.LoadConfiguration"/>.</summary>
        public Session ReadSession(SessionKey key, string connectionString)
        {
            var summary = this.ReadSummaries(connectionString, key).FirstOrDefault();
            if (summary == null)
            {
                return null;
            }

            var session = new Session(summary.Key, summary.Identifier, connectionString, summary.SessionType, summary.TimeOfRecording)
            {
                Store = this,
                IsConfigurationLoaded = false
            };
            session.StartTime = summary.StartTime;
            session.EndTime = summary.EndTime;
            session.SetState(summary.State);
            session.Items.Load(summary.Items);
            ((Collections.ItemCollection<Lap>)session.LapCollection).Load(summary.Laps.OrderBy(l => l.StartTime).ToList());

            foreach (var associate in summary.ExtendedAssociates)
            {
                session.AddAssociate(associate.SessionKey, false);
                session.AddExtendedAssociate(associate);
            }

            return session;
        }

        /// <summary>Reads configuration, events, errors, markers, constants, CAN data and samples into the session.</summary>
        public void LoadContent(Session session)
        {
            this.FlushSamples();
            using var connection = this.Open(false);
            var key = session.Key.ToString();
            var set = session.CreateConfiguration();

            foreach (var row in Rows(connection, "SELECT identifier, description FROM parameter_groups WHERE session_key = $key", key))
            {
                set.AddParameterGroup(new ParameterGroup(row[0] as string, row[1] as string));
            }

            foreach (var row in Rows(connection, "SELECT identifier, description, parameter_groups, start_position, application_id FROM application_groups WHERE session_key = $key", key))
            {
                set.AddGroup(new ApplicationGroup(row[0] as string, row[1] as string, JsonSerializer.Deserialize<List<string>>((string)row[2]),
                    Convert.ToInt32(row[3]), row[4] == null ? null : Convert.ToUInt32(row[4])));
            }

            foreach (var row in Rows(connection, "SELECT name, kind, units, format, data FROM conversions WHERE session_key = $key", key))
            {
                if ((string)row[1] == "rational")
                {
                    var c = JsonSerializer.Deserialize<double[]>((string)row[4]);
                    set.AddConversion(new RationalConversion(row[0] as string, row[2] as string, row[3] as string, c[0], c[1], c[2], c[3], c[4], c[5]));
                }
                else
                {
                    var t = JsonSerializer.Deserialize<TextConversionData>((string)row[4]);
                    set.AddConversion(new TextConversion(row[0] as string, row[2] as string, row[3] as string, t.Values, t.StringValues, t.DefaultValue));
                }
            }

            foreach (var row in Rows(connection, "SELECT id, name, interval, data_type, data_source, units, big_endian FROM channels WHERE session_key = $key", key))
            {
                set.AddChannel(new Channel(Convert.ToUInt32(row[0]), row[1] as string, Convert.ToInt64(row[2]), (DataType)Convert.ToInt32(row[3]),
                    (ChannelDataSourceType)Convert.ToInt32(row[4]), row[5] as string, Convert.ToInt64(row[6]) != 0));
            }

            foreach (var row in Rows(connection, "SELECT identifier, name, description, data FROM parameters WHERE session_key = $key", key))
            {
                var data = JsonSerializer.Deserialize<ParameterData>((string)row[3]);
                var parameter = data.ToParameter(row[0] as string, row[1] as string, row[2] as string);
                set.AddParameter(parameter);
            }

            set.AddEventDefinitions(Rows(connection, "SELECT id, description, priority, conversions, group_name FROM event_definitions WHERE session_key = $key", key)
                .Select(row => new EventDefinition(Convert.ToInt32(row[0]), row[1] as string, (EventPriorityType)Convert.ToInt32(row[2]),
                    JsonSerializer.Deserialize<List<string>>((string)row[3]), row[4] as string)).ToList());

            set.AddErrorDefinitions(Rows(connection, "SELECT name, group_name, text, current_identifier, logged_identifier, bit FROM error_definitions WHERE session_key = $key", key)
                .Select(row => new ErrorDefinition(row[0] as string, row[1] as string, row[2] as string, row[3] as string, row[4] as string, Convert.ToInt32(row[5]))).ToList());

            session.Apply(set, false);

            session.Events.Load(Rows(connection, "SELECT definition_id, group_name, timestamp, raw_data, is_editable, status_text FROM events WHERE session_key = $key ORDER BY timestamp", key)
                .Select(row =>
                {
                    var raw = JsonSerializer.Deserialize<List<double>>((string)row[3]);
                    return new Event(Convert.ToInt32(row[0]), row[1] as string, Convert.ToInt64(row[2]), raw, session.ConvertEventData(Convert.ToInt32(row[0]), raw), Convert.ToInt64(row[4]) != 0, row[5] as string);
                }).ToList());

            session.Errors.Load(Rows(connection, "SELECT name, description, group_name, first_timestamp, status_series FROM errors WHERE session_key = $key", key)
                .Select(row => new ErrorData(row[0] as string, row[1] as string, row[2] as string, Convert.ToInt64(row[3]))
                {
                    TimestampAndStatusSeries = row[4] is string series ? JsonSerializer.Deserialize<Dictionary<long, ErrorStatusType>>(series) : null
                }).ToList());

            session.Markers.Load(Rows(connection, "SELECT guid, start_time, end_time, label, marker_type, description, properties FROM markers WHERE session_key = $key", key)
                .Select(row => new Marker(row[1] == null ? null : Convert.ToInt64(row[1]), row[2] == null ? null : Convert.ToInt64(row[2]), row[3] as string, row[4] as string,
                    row[5] as string, JsonSerializer.Deserialize<List<MarkerProperty>>((string)row[6])) { MarkerGuid = Guid.Parse((string)row[0]) }).ToList());

            foreach (var row in Rows(connection, "SELECT name, value FROM constants WHERE session_key = $key", key))
            {
                session.AddConstant(new Constant(row[0] as string, double.TryParse(row[1] as string, NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : row[1]));
            }

            session.CanData.Load(Rows(connection, "SELECT bus_id, can_id, timestamp, message, is_received FROM can_data WHERE session_key = $key", key)
                .Select(row => new Repositories.CAN.CanInstance(Convert.ToUInt16(row[0]), Convert.ToUInt32(row[1]), Convert.ToInt64(row[2]), row[3] as byte[], Convert.ToByte(row[4]))).ToList());

            using var command = connection.CreateCommand();
            command.CommandText = "SELECT channel_id, timestamp, value FROM samples WHERE session_key = $key ORDER BY channel_id, timestamp";
            command.Parameters.AddWithValue("$key", key);
            using var reader = command.ExecuteReader();
            while (reader.Read())
            {
                session.AddChannelSample((uint)reader.GetInt64(0), reader.GetInt64(1), reader.GetDouble(2), false);
            }
        }

        private static IEnumerable<SessionDataItem> ReadItems(SqliteConnection connection, string key) =>
            Rows(connection, "SELECT name, value_type, value FROM session_items WHERE session_key = $key", key)
                .Select(row => new SessionDataItem(row[0] as string, DecodeValue(row[1] as string, row[2] as string))).ToList();

        private static IEnumerable<Lap> ReadLaps(SqliteConnection connection, string key, SessionKey sessionKey) =>
            Rows(connection, "SELECT lap_id, start_time, end_time, number, name, trigger_source, count_for_fastest FROM laps WHERE session_key = $key ORDER BY start_time", key)
                .Select(row => new Lap(Convert.ToInt64(row[1]), Convert.ToInt16(row[3]), Convert.ToByte(row[5]), row[4] as string, Convert.ToInt64(row[6]) != 0)
                {
                    LapId = Convert.ToInt32(row[0]),
                    EndTime = row[2] == null ? null : Convert.ToInt64(row[2]),
                    SessionKey = sessionKey
                }).ToList();

        private static IEnumerable<ExtendedAssociate> ReadAssociates(SqliteConnection connection, string key) =>
            Rows(connection, "SELECT associate_key, associate_group, version, name FROM associates WHERE session_key = $key", key)
                .Select(row => new ExtendedAssociate(new SessionKey((string)row[0]), row[1] as string, Convert.ToInt32(row[2]), row[3] as string)).ToList();

        internal static (string Type, string Text) EncodeValue(object value) => value switch
        {
            null => ("null", null),
            string s => ("string", s),
            bool b => ("bool", b.ToString(CultureInfo.InvariantCulture)),
            DateTime d => ("datetime", d.ToString("o", CultureInfo.InvariantCulture)),
            double d => ("double", d.ToString("R", CultureInfo.InvariantCulture)),
            float f => ("double", ((double)f).ToString("R", CultureInfo.InvariantCulture)),
            long l => ("long", l.ToString(CultureInfo.InvariantCulture)),
            int i => ("long", i.ToString(CultureInfo.InvariantCulture)),
            uint u => ("long", u.ToString(CultureInfo.InvariantCulture)),
            short s => ("long", s.ToString(CultureInfo.InvariantCulture)),
            byte[] bytes => ("bytes", Convert.ToBase64String(bytes)),
            _ => ("string", Convert.ToString(value, CultureInfo.InvariantCulture))
        };

        internal static object DecodeValue(string type, string text) => type switch
        {
            "null" => null,
            "bool" => bool.Parse(text),
            "datetime" => DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind),
            "double" => double.Parse(text, CultureInfo.InvariantCulture),
            "long" => long.Parse(text, CultureInfo.InvariantCulture),
            "bytes" => Convert.FromBase64String(text),
            _ => text
        };

        private static List<object[]> Rows(SqliteConnection connection, string sql, string key)
        {
            var rows = new List<object[]>();
            using var command = connection.CreateCommand();
            command.CommandText = sql;
            command.Parameters.AddWithValue("$key", key);
            using var reader = command.ExecuteReader();
            while (reader.Read())
            {
                var row = new object[reader.FieldCount];
                for (var i = 0; i < row.Length; i++)
                {
                    row[i] = reader.IsDBNull(i) ? null : reader.GetValue(i);
                }

                rows.Add(row);
            }

            return rows;
        }

        private static int Execute(SqliteConnection connection, SqliteTransaction transaction, string sql, params (string Name, object Value)[] parameters)
        {
            using var command = connection.CreateCommand();
            command.Transaction = transaction;
            command.CommandText = sql;
            foreach (var (name, value) in parameters)
            {
                command.Parameters.AddWithValue(name, value ?? DBNull.Value);
            }

            return command.ExecuteNonQuery();
        }

        private static object Scalar(SqliteConnection connection, string sql, params (string Name, object Value)[] parameters)
        {
            using var command = connection.CreateCommand();
            command.CommandText = sql;
            foreach (var (name, value) in parameters)
            {
                command.Parameters.AddWithValue(name, value ?? DBNull.Value);
            }

            return command.ExecuteScalar();
        }

        private sealed class TextConversionData
        {
            public double[] Values { get; set; }

            public string[] StringValues { get; set; }

            public string DefaultValue { get; set; }
        }

        /// <summary>What a stored parameter holds beside its identifier, name and description.</summary>
        internal sealed class ParameterData
        {
            public static ParameterData From(ChannelBasedParameter parameter) => new ParameterData
            {
                ChannelIds = parameter.ChannelIds.ToList(),
                ApplicationName = parameter.ApplicationName,
                BitShift = parameter.BitShift,
                ByteOrder = parameter.ByteOrder,
                ConversionFunctionName = parameter.ConversionFunctionName,
                DataBitMask = parameter.DataBitMask,
                ErrorBitmask = parameter.ErrorBitmask,
                FormatOverride = parameter.FormatOverride,
                GroupIdentifiers = parameter.GroupIdentifiers.ToList(),
                MaximumValue = parameter.MaximumValue,
                MinimumValue = parameter.MinimumValue,
                WarningMaximumValue = parameter.WarningMaximumValue,
                WarningMinimumValue = parameter.WarningMinimumValue,
                ShowInBrowser = parameter.ShowInBrowser,
                Unit = parameter.Unit,
                ParameterType = parameter.ParameterType
            };

            public Parameter ToParameter(string identifier, string name, string description) => new Parameter(identifier, name, description, this.ChannelIds)
            {
                ApplicationName = this.ApplicationName,
                BitShift = this.BitShift,
                ByteOrder = this.ByteOrder,
                ConversionFunctionName = this.ConversionFunctionName,
                DataBitMask = this.DataBitMask,
                ErrorBitmask = this.ErrorBitmask,
                FormatOverride = this.FormatOverride,
                GroupIdentifiers = this.GroupIdentifiers,
                MaximumValue = this.MaximumValue,
                MinimumValue = this.MinimumValue,
                WarningMaximumValue = this.WarningMaximumValue,
                WarningMinimumValue = this.WarningMinimumValue,
                ShowInBrowser = this.ShowInBrowser,
                Unit = this.Unit,
                ParameterType = this.ParameterType
            };

            public List<uint> ChannelIds { get; set; }

            public string ApplicationName { get; set; }

            public short BitShift { get; set; }

            public ByteOrderType ByteOrder { get; set; }

            public string ConversionFunctionName { get; set; }

            public uint DataBitMask { get; set; }

            public uint ErrorBitmask { get; set; }

            public string FormatOverride { get; set; }

            public List<string> GroupIdentifiers { get; set; }

            public double MaximumValue { get; set; }

            public double MinimumValue { get; set; }

            public double WarningMaximumValue { get; set; }

            public double WarningMinimumValue { get; set; }

            public bool ShowInBrowser { get; set; }

            public string Unit { get; set; }

            public ParameterType ParameterType { get; set; }
        }
    }
}
