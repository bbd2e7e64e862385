namespace RENVINIX.Atlas.Platform.Interfaces.Data.DataSource
{
    /// <summary>
    /// RENVINIX Integration: Provides HTTP connection settings for connecting to RENVINIX acquire services for the web platform.
    /// </summary>
    interface IServiceConnectionsSettingsProvider
    {
        /// <summary>
        /// Port used for the authorisation exchange.
        /// </summary>
        int GetAuthorizationPort();
    }
}
