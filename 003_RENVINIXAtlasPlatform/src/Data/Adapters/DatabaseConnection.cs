using System;
using RENVINIX.Atlas.Api.Configuration;

namespace RENVINIX.Atlas.Platform.Data.Adapters
{
    /// <summary>
    /// One session database: a SQL Server catalogue from the connections file, or a SQLite file.
    /// Two connections are equal when they name the same database the same way.
    /// </summary>
    internal sealed class DatabaseConnection : IDatabaseConnection
    {
        public string ConnectionString { get; set; }

        public string DatabaseName { get; set; }

        public string FriendlyName { get; set; }

        /// <summary>
        /// server\catalogue for SQL Server (the recorders' identifier), the file for SQLite.
        /// </summary>
        public string Identifier => IsSqlite ? DatabaseName : ServerName + "\\" + DatabaseName;

        public bool IsDatabaseStoredRootPath { get; set; }

        public bool IsSqlite { get; set; }

        public string RootPath { get; set; }

        public string ServerName { get; set; }

        public override bool Equals(object obj)
        {
            return obj is IDatabaseConnection other
                   && other.IsSqlite == IsSqlite
                   && string.Equals(other.ServerName, ServerName, StringComparison.OrdinalIgnoreCase)
                   && string.Equals(other.DatabaseName, DatabaseName, StringComparison.OrdinalIgnoreCase)
                   && other.FriendlyName == FriendlyName
                   && other.RootPath == RootPath;
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(IsSqlite, ServerName?.ToUpperInvariant(), DatabaseName?.ToUpperInvariant());
        }
    }
}
