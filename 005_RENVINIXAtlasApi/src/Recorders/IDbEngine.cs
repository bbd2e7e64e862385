/*
 * One database engine choice with a friendly name, identifier and default flag, and methods that
 * turn a data source into a connection string or a recorder connection identifier.
 */
namespace RENVINIX.Atlas.Api.Recorders
{
    public interface IDbEngine
    {
        string FriendlyName { get; set; }
        string Identifier { get; }
        bool IsDefault { get; set; }
        bool IsLocalSQLite { get; }
        string GetConnectionIdentifierForRecorder(string dataSource);
        string GetConnectionString(string dataSource);
    }
}
