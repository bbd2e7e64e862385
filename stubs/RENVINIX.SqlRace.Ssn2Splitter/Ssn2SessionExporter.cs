// Stands in for the outside library RENVINIX.SqlRace.Ssn2Splitter (Ssn2SessionExporter): working
// replacement. A session file may hold several sessions; this writes one of them into a session
// file of its own, through the session-data library's export and import, so the library loads it
// from there under the same key.
namespace RENVINIX.SqlRace.Ssn2Splitter
{
    using System;
    using System.IO;
    using System.Linq;
    using MESL.SqlRace.Domain;
    using SELNEVO.Core;

    public sealed class Ssn2SessionExporter
    {
        private const string SessionFileExtension = ".ssn2";

        /// <summary>
        /// Writes the session with the key into "&lt;identifier&gt;.ssn2" in the target folder (characters
        /// a file name can't hold become '_'); progress goes from 0 to 100. The source is a session
        /// file's path or a connection string.
        /// </summary>
        public void Export(string sessionKey, string connectionString, string targetDir, Action<int> progress)
        {
            if (connectionString != null && !connectionString.Contains('='))
            {
                connectionString = $"DbEngine=SQLite;Data Source={connectionString};Pooling=false;";
            }

            if (targetDir == null)
            {
                throw new ArgumentNullException(nameof(targetDir));
            }

            var key = SessionKey.Parse(sessionKey ?? throw new ArgumentNullException(nameof(sessionKey)));
            var sessionManager = SessionManager.CreateSessionManager();
            var summary = sessionManager.FindSummaryBy(key, connectionString)
                          ?? throw new InvalidOperationException($"Session {key} is not in '{connectionString}'.");

            Directory.CreateDirectory(targetDir);
            var targetFile = Path.Combine(targetDir, FileNameFor(summary.Identifier, key) + SessionFileExtension);
            progress?.Invoke(0);
            using (var data = sessionManager.ExportSession(key, connectionString))
            {
                progress?.Invoke(50);
                sessionManager.ImportSession($"DbEngine=SQLite;Data Source={targetFile};Pooling=false;", data, key, null);
            }

            progress?.Invoke(100);
        }

        private static string FileNameFor(string identifier, SessionKey key)
        {
            if (string.IsNullOrWhiteSpace(identifier))
            {
                return key.ToString();
            }

            var invalid = Path.GetInvalidFileNameChars();
            return new string(identifier.Trim().Select(c => invalid.Contains(c) ? '_' : c).ToArray());
        }
    }
}
