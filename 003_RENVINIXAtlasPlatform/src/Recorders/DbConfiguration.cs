/*
 * Copies a SQL Race database configuration into the platform's IDbConfiguration at construction
 * and translates its engine enum into the platform's own. The properties are get-only, so later
 * changes to the source object are not seen.
 */
using RENVINIX.Atlas.Api.Recorders;

namespace RENVINIX.Atlas.Platform.Recorders
{
    internal sealed class DbConfiguration : IDbConfiguration
    {
        public DbConfiguration(MESL.SqlRace.Domain.DbConfiguration dbConfiguration)
        {
            ConnectionIdentifier = dbConfiguration.ConnectionIdentifier;
            ConnectionString = dbConfiguration.ConnectionString;
            DataSource = dbConfiguration.DataSource;
            DbEngine = ConvertEngine(dbConfiguration.DbEngine);
            DeleteSessionOnClose = dbConfiguration.DeleteSessionOnClose;
        }

        public string ConnectionIdentifier { get; }

        public string ConnectionString { get; }

        public string DataSource { get; }

        public DbEngine DbEngine { get; }

        public bool DeleteSessionOnClose { get; }

        /// <summary>
        /// Maps the two known SQL Race engines one-to-one, and any other value becomes Unknown
        /// instead of throwing.
        /// </summary>
        private static DbEngine ConvertEngine(MESL.SqlRace.Domain.DbEngine dbEngine)
        {
            switch (dbEngine)
            {
                case MESL.SqlRace.Domain.DbEngine.MsSqlServer: return DbEngine.MsSqlServer;
                case MESL.SqlRace.Domain.DbEngine.Sqlite: return DbEngine.Sqlite;
                default: return DbEngine.Unknown;
            }
        }
    }
}
