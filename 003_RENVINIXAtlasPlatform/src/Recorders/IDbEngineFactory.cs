/*
 * Builds a database engine from a configuration view string and a server string.
 */
namespace RENVINIX.Atlas.Platform.Recorders
{
    using RENVINIX.Atlas.Api.Recorders;

    internal interface IDbEngineFactory
    {
        IDbEngine CreateDbEngine(string sqlServerConfigurationView, string sqlserver);
    }
}
