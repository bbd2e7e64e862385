/*
 * Builds a SQL Server connection string from a connection's server and database names, using
 * Windows integrated authentication instead of credentials.
 */
using RENVINIX.Atlas.Api.Configuration;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Extensions
{
    internal static class DatabaseConnectionExtensions
    {
        public static string ConnectionString(this IDatabaseConnection connection)
        {
            return $@"server={connection.ServerName};initial catalog={connection.DatabaseName};trusted_connection=true;";
        }
    }
}
