/*
 * Wraps core initialisation behind an interface, with metrics configuration, server configuration,
 * initialisation and metrics teardown as separate calls. State is exposed through the
 * IsInitialized flag and the CoreInitialised event.
 */
using MESL.SqlRace.Domain;
using System;
using System.Net;

namespace RENVINIX.Atlas.Platform.Interfaces.Initialisation
{
    internal interface ISqlRaceCoreInitialiserWrapper
    {
        event EventHandler<CoreInitialisedEventArgs> CoreInitialised;
		bool IsInitialized { get; }

		void ConfigureMetrics(bool enableLogging, bool useExternalMetrics, IPEndPoint endPoint, string connectionString);
        /// <summary>
        /// Both configuration calls take an IPEndPoint, which carries an IP address and a port.
        /// </summary>
        void ConfigureServer(bool startServer, string serverDatabaseConnectionString, IPEndPoint serverEndPoint);
        void Initialize();
        void TeardownMetrics();
    }
}
