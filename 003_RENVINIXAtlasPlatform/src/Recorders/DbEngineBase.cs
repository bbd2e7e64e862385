/*
 * Abstract base for database engines: it stores the display name, identifier and default flag.
 * Subclasses decide whether the engine is local SQLite and how a data source becomes a connection
 * string or a recorder connection identifier. Only the identifier is fixed after construction.
 */
using RENVINIX.Atlas.Api.Recorders;

namespace RENVINIX.Atlas.Platform.Recorders
{
    public abstract class DbEngineBase : IDbEngine
    {
        protected DbEngineBase(string friendlyName, string identifier, bool isDefault)
        {
            FriendlyName = friendlyName;
            IsDefault = isDefault;
            Identifier = identifier;
        }

        public abstract bool IsLocalSQLite { get; }
        
        public string FriendlyName { get; set; }

        public string Identifier { get; }

        public bool IsDefault { get; set; }
        
        public abstract string GetConnectionIdentifierForRecorder(string dataSource);
        
        public abstract string GetConnectionString(string dataSource);
    }
}
