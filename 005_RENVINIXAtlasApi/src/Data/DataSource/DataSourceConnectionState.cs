/*
 * Lists the connection states of a data source. The first seven take implicit values 0 to 6, from
 * Unknown to NotAvailable, and the rest continue with explicit values 7 to 24 with no gap, so
 * default(DataSourceConnectionState) is Unknown.
 */
namespace RENVINIX.Atlas.Api.Data.DataSource
{
    public enum DataSourceConnectionState
    {
        Unknown,
        Checking,
        AccessDeniedUnauthorized,
        AccessDeniedForbidden,
        ConnectedReadWrite,
        ConnectedReadOnly,
        NotAvailable,
        // Names other versions use.
        Accessible = 7,
        Active = 8,
        Connected = 9,
        ConnectedReadWriteForbidden = 10,
        ConnectedReadWriteUnauthorized = 11,
        Error = 12,
        Inaccessible = 13,
        InaccessibleForWriting = 14,
        Inactive = 15,
        Invalid = 16,
        NotAuthenticated = 17,
        NotAuthorized = 18,
        NotWritable = 19,
        Offline = 20,
        Restricted = 21,
        Unauthorized = 22,
        Unavailable = 23,
        Valid = 24
    }
}
