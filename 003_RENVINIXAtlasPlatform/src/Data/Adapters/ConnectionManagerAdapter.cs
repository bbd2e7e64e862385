/*
 * Builds the list of session databases from an XML connections file in the roaming tree, plus one
 * fixed SQLite cache entry, and keeps that list until a reload is asked for. A lock serialises
 * loads, so concurrent callers share one read. A missing or unreadable file gives a list holding
 * only the cache entry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Configuration;
using RENVINIX.Atlas.Api.Core.Diagnostics;

namespace RENVINIX.Atlas.Platform.Data.Adapters
{
    /// <summary>
    /// Reads the SQL Server connections from the connections file that
    /// DatabaseConnectionConfigurationService writes (SqlRaceConnection elements with ServerName,
    /// DatabaseName, FriendlyName and an optional RootPath), and adds the local SQLite session
    /// indexing cache. The list is read once and again only when a reload is asked for.
    /// </summary>
    internal sealed class ConnectionManagerAdapter : IConnectionManagerAdapter
    {
        /// <summary>
        /// Path.Combine keeps the "..", so the file is read from &lt;roaming product
        /// folder&gt;\..\SQL Race\ConnectionManagerV3.config, which is a SQL Race folder beside the
        /// product folder.
        /// </summary>
        private const string SqlRaceFolder = @"..\SQL Race";
        private const string ConnectionsFilename = "ConnectionManagerV3.config";
        private const string SessionIndexingCacheFilename = "SessionIndexingCache.sqlite";

        private readonly string configurationFile;
        private readonly ILogger logger;
        private readonly object loadLock = new object();
        private readonly DatabaseConnection sessionIndexingCacheConnection;
        /// <summary>
        /// This is null until the first call. Each reload swaps in a new list, so lists handed out
        /// earlier are not changed.
        /// </summary>
        private IReadOnlyList<IDatabaseConnection> connections;

        public ConnectionManagerAdapter(IAtlasEnvironmentInfoProvider atlasEnvironmentInfoProvider, ILogger logger)
        {
            this.logger = logger;
            configurationFile = Path.Combine(atlasEnvironmentInfoProvider.Atlas9RootPath, SqlRaceFolder, ConnectionsFilename);

            // The cache file sits in the documents-side SQL Race folder, not in the roaming folder
            // that holds the connections file.
            var cacheFile = Path.Combine(atlasEnvironmentInfoProvider.SQLRaceFolderPath, SessionIndexingCacheFilename);
            // This entry is built once. The same instance is returned on its own and appended to
            // every loaded list, so it is always the last entry.
            sessionIndexingCacheConnection = new DatabaseConnection
            {
                IsSqlite = true,
                DatabaseName = cacheFile,
                FriendlyName = Path.GetFileNameWithoutExtension(cacheFile),
                ConnectionString = $"DbEngine=SQLite;Data Source={cacheFile};PRAGMA journal_mode=WAL;"
            };
        }

        public IReadOnlyList<IDatabaseConnection> GetDatabaseConnections(bool forceReloadFromConfigFile)
        {
            lock (loadLock)
            {
                // A forced reload rereads even when a list is cached; a failed reload still
                // replaces the cache with a list holding only the SQLite entry.
                if (connections == null || forceReloadFromConfigFile)
                {
                    connections = ReadSqlServerConnections().Append(sessionIndexingCacheConnection).ToList();
                }

                return connections;
            }
        }

        public IDatabaseConnection GetSqliteSessionIndexingCacheConnection()
        {
            return sessionIndexingCacheConnection;
        }

        private IEnumerable<IDatabaseConnection> ReadSqlServerConnections()
        {
            var result = new List<IDatabaseConnection>();
            // A missing file means there are no SQL Server connections yet, so it is not logged as
            // an error.
            if (!File.Exists(configurationFile))
            {
                return result;
            }

            try
            {
                var document = new XmlDocument();
                document.Load(configurationFile);
                // Only the direct children of the root element named SqlRaceConnection are read.
                var elements = document.DocumentElement?.SelectNodes("SqlRaceConnection");
                if (elements == null)
                {
                    return result;
                }

                foreach (XmlElement element in elements)
                {
                    // GetAttribute returns an empty string for a missing attribute, so a missing
                    // server name gives "server=;".
                    var serverName = element.GetAttribute("ServerName");
                    var databaseName = element.GetAttribute("DatabaseName");
                    // An entry with a RootPath attribute uses its value, even an empty one, and
                    // IsDatabaseStoredRootPath is false. Without the attribute, RootPath is null
                    // and the flag is true. The connection string always uses Windows integrated
                    // authentication.
                    result.Add(new DatabaseConnection
                    {
                        ServerName = serverName,
                        DatabaseName = databaseName,
                        FriendlyName = element.GetAttribute("FriendlyName"),
                        RootPath = element.HasAttribute("RootPath") ? element.GetAttribute("RootPath") : null,
                        IsDatabaseStoredRootPath = !element.HasAttribute("RootPath"),
                        ConnectionString = $"server={serverName};initial catalog={databaseName};trusted_connection=true;"
                    });
                }
            }
            catch (Exception ex) when (ex is XmlException || ex is IOException || ex is UnauthorizedAccessException)
            {
                // Load failures leave the result empty, and the file's path goes into the log.
                logger.Error("Failed to read the database connections file " + configurationFile, ex);
            }

            return result;
        }
    }
}
