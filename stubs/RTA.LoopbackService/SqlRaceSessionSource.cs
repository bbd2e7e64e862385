// Part of the loopback stand-in for the remote session service (SELNEVO.RTA.API's server side):
// working replacement. Takes its sessions from session-data library stores (SQLite session files),
// read afresh on every request.
namespace RTA.LoopbackService
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using MESL.SqlRace.Domain;
    using MESL.SqlRace.Domain.Query;
    using SELNEVO.Core;
    using RtaSession = SELNEVO.RTA.Model.Session;
    using RtaSessionMarker = SELNEVO.RTA.Model.SessionMarker;
    using RtaSessionState = SELNEVO.RTA.Model.SessionState;

    /// <summary>
    /// The sessions of the given stores. A session's identity is its session key; its laps are the
    /// "Laps" markers, its associates its children.
    /// </summary>
    public sealed class SqlRaceSessionSource : ISessionSource
    {
        private const string SessionFileExtension = ".ssn2";
        private readonly IReadOnlyList<string> connectionStrings;
        private readonly SessionManager sessionManager = SessionManager.CreateSessionManager();

        public SqlRaceSessionSource(IEnumerable<string> connectionStrings)
        {
            this.connectionStrings = (connectionStrings ?? throw new ArgumentNullException(nameof(connectionStrings))).ToList();
        }

        public string Description => $"Sessions of {this.connectionStrings.Count} session store(s)";

        /// <summary>The session files given, and those directly in the folders given.</summary>
        public static SqlRaceSessionSource ForPaths(IEnumerable<string> filesOrFolders)
        {
            var files = new List<string>();
            foreach (var path in filesOrFolders)
            {
                if (Directory.Exists(path))
                {
                    files.AddRange(Directory.GetFiles(path, "*" + SessionFileExtension).OrderBy(f => f, StringComparer.Ordinal));
                }
                else if (File.Exists(path))
                {
                    files.Add(path);
                }
                else
                {
                    throw new FileNotFoundException($"No session file or folder '{path}'.", path);
                }
            }

            return new SqlRaceSessionSource(files.Select(f => $"DbEngine=SQLite;Data Source={Path.GetFullPath(f)};Pooling=false;"));
        }

        public IReadOnlyList<RtaSession> ListSessions()
        {
            return this.Summaries().Select(s => ToRtaSession(s.Summary)).ToList();
        }

        public Stream OpenSessionData(string identity)
        {
            if (!Guid.TryParse(identity, out var guid))
            {
                return null;
            }

            var key = new SessionKey(guid);
            var found = this.Summaries().FirstOrDefault(s => s.Summary.Key == key);
            return found.Summary == null ? null : this.sessionManager.ExportSession(key, found.ConnectionString);
        }

        private IEnumerable<(SessionSummary Summary, string ConnectionString)> Summaries()
        {
            foreach (var connectionString in this.connectionStrings)
            {
                using (var queryManager = QueryManager.CreateQueryManager(connectionString))
                {
                    foreach (var summary in queryManager.ExecuteQuery())
                    {
                        yield return (summary, connectionString);
                    }
                }
            }
        }

        private static RtaSession ToRtaSession(SessionSummary summary)
        {
            var hasTimes = summary.StartTime >= 0 && summary.StartTime <= summary.EndTime;
            return new RtaSession
            {
                Identity = summary.Key.ToString(),
                Identifier = summary.Identifier,
                State = ToRtaState(summary.State),
                Details = summary.Items.Where(i => i.Name != null).GroupBy(i => i.Name).ToDictionary(g => g.Key, g => g.Last().Value),
                Markers = new Dictionary<string, IList<RtaSessionMarker>>
                {
                    {
                        "Laps", summary.Laps.Select(l => new RtaSessionMarker
                        {
                            Id = l.Number.ToString(System.Globalization.CultureInfo.InvariantCulture),
                            Label = l.Name,
                            StartTime = l.StartTime,
                            EndTime = l.EndTime,
                        }).ToList()
                    },
                },
                Children = summary.Associates.Select(a => a.ToString()).ToList(),
                Type = summary.SessionType,
                Timestamp = new DateTimeOffset(summary.TimeOfRecording),
                // Session times are nanoseconds of the session's day; a tick is 100 ns.
                StartTimestamp = hasTimes ? TimeSpan.FromTicks(summary.StartTime / 100) : (TimeSpan?)null,
                EndTimestamp = hasTimes ? TimeSpan.FromTicks(summary.EndTime / 100) : (TimeSpan?)null,
            };
        }

        private static RtaSessionState ToRtaState(SessionState state)
        {
            switch (state)
            {
                case SessionState.NotStarted:
                    return RtaSessionState.NotStarted;
                case SessionState.Live:
                case SessionState.Open:
                case SessionState.Recording:
                    return RtaSessionState.Recording;
                case SessionState.Unknown:
                case SessionState.Failed:
                case SessionState.RecordingInterrupted:
                    return RtaSessionState.RecordingInterrupted;
                default:
                    return RtaSessionState.RecordingComplete;
            }
        }
    }
}
