/*
 * One database connection: server, database, connection string, friendly name, root path options,
 * an SQLite flag and a read-only identifier.
 */
namespace RENVINIX.Atlas.Api.Configuration
{
  public interface IDatabaseConnection
  {
    string ConnectionString { get; set; }
    string DatabaseName { get; set; }
    string FriendlyName { get; set; }
    string Identifier { get; }
    bool IsDatabaseStoredRootPath { get; set; }
    bool IsSqlite { get; set; }
    string RootPath { get; set; }
    string ServerName { get; set; }

    bool Equals(object obj);
  }
}
