namespace RENVINIX.Atlas.Platform.Data.SQLite
{
    using Api.Data.SQLite;

    /// <summary>
    ///     Service which synchronizes the <see cref="ISqliteConfigurationReaderWriter" /> with other components.
    /// </summary>
    internal interface ISqliteConfigurationService
    {
        /// <summary>
        ///     Initializes the service.
        /// </summary>
        void Initialize();
    }
}
