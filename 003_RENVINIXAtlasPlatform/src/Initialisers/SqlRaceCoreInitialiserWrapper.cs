/*
 * Passes initialisation, metrics configuration and server configuration calls straight to the
 * static SqlRace Core, exposing them through ISqlRaceCoreInitialiserWrapper with no state of its
 * own.
 */
using System;
using System.Net;
using RENVINIX.Atlas.Platform.Interfaces.Initialisation;
using MESL.SqlRace.Domain;

namespace RENVINIX.Atlas.Platform.Initialisers
{
    internal sealed class SqlRaceCoreInitialiserWrapper : ISqlRaceCoreInitialiserWrapper
    {
        #region ISqlRaceCoreInitialiserWrapper Members
        /// <summary>
        /// Handlers are added to and removed from the static Core.CoreInitialized event, so they
        /// stay subscribed until removed.
        /// </summary>
        public event EventHandler<CoreInitialisedEventArgs> CoreInitialised
        {
            add { Core.CoreInitialized += value; }
            remove { Core.CoreInitialized -= value; }
        }

        public bool IsInitialized
        {
            get { return Core.IsInitialized; }
        }

        public void ConfigureMetrics(bool enableLogging, bool useExternalMetrics, IPEndPoint endPoint, string connectionString)
        {
            Core.ConfigureMetrics(enableLogging, useExternalMetrics, endPoint, connectionString);
        }

        public void ConfigureServer(bool startServer, string serverDatabaseConnectionString, IPEndPoint serverEndPoint)
        {
            Core.ConfigureServer(startServer, serverDatabaseConnectionString, serverEndPoint);
        }

        public void Initialize()
        {
            // The licence program name is fixed in code and is set on every call, before
            // Core.Initialize runs.
            Core.LicenceProgramName = "ATLAS 10 Evaluation";
            Core.Initialize();
        }

        public void TeardownMetrics()
        {
            Core.TeardownMetrics();
        }
        #endregion
    }
}
