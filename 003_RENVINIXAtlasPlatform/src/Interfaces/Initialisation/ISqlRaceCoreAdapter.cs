/*
 * Controls core start-up. ConfigureServer takes an IPEndPoint, and ConfigureMetrics takes an
 * IPEndPoint plus a connection string. The remaining members initialise the core, set its logging
 * level and tear metrics down, and subscribers to CoreInitialised receive
 * CoreInitialisedEventArgs.
 */
namespace RENVINIX.Atlas.Platform.Interfaces.Initialisation
{
    using System;
    using System.Net;
    using Platform.Data.Adapters;
    using MESL.SqlRace.Domain;

    internal interface ISqlRaceCoreAdapter
    {
        bool IsInitialized { get; }

        event EventHandler<CoreInitialisedEventArgs> CoreInitialised;

        void ConfigureServer(bool startServer, IPEndPoint serverEndPoint);

        void ConfigureMetrics(bool enableLogging, bool useExternalMetrics, IPEndPoint endPoint, string connectionString);

        void Initialize();

        void SetLoggingLevel(SqlRaceLoggingLevel level);

        void TeardownMetrics();
    }
}
