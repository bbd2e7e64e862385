namespace RENVINIX.Atlas.Api.Data.DataSource
{
    /// <summary>
    /// Result of a connection check; the access-denied states keep unauthorized and forbidden
    /// apart.
    /// </summary>
    public enum DataSourceConnectionState
    {
        Unknown,
        Checking,
        AccessDeniedUnauthorized,
        AccessDeniedForbidden,
        ConnectedReadWrite,
        ConnectedReadOnly,
        NotAvailable
    }
}
