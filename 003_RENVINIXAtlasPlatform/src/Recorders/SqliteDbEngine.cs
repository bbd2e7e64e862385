/*
 * Describes the SQLite engine: it builds a WAL-mode connection string from a data source path and
 * uses that same string as the recorder's connection identifier.
 */
namespace RENVINIX.Atlas.Platform.Recorders
{
    public class SqliteDbEngine : DbEngineBase
    {
        public SqliteDbEngine(string friendlyName, string identifier, bool isDefault) : base(friendlyName, identifier, isDefault)
        {
        }

        public override bool IsLocalSQLite => true;

        public override string GetConnectionIdentifierForRecorder(string dataSource)
        {
            return GetConnectionString(dataSource);
        }

        public override string GetConnectionString(string dataSource)
        {
            // A null or empty data source gives null instead of a connection string.
            if (string.IsNullOrEmpty(dataSource))
            {
                return null;
            }

            return $"DbEngine=SQLite;Data Source={dataSource};PRAGMA journal_mode=WAL;";
        }
    }
}
