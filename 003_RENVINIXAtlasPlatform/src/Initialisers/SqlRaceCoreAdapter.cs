/*
 * Wraps the static data-session engine core behind an injectable interface. Each member forwards
 * to the static Core class, so every adapter instance shares one engine state. Initialize sets the
 * licence program name, starts the core once, enables configuration-processing metrics and
 * subscribes to the engine's event stream. Those events are then relayed to the signal bus and the
 * log. The guard in Initialize keeps the core from being started twice.
 */
using System.Net;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Configuration;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Extensions;
using RENVINIX.Atlas.Api.Status;
using RENVINIX.Atlas.Platform.Data.Adapters;
using RENVINIX.Atlas.Platform.Extensions;
using RENVINIX.Atlas.Platform.Interfaces.Initialisation;
using RENVINIX.Atlas.Platform.Properties;
using MESL.SqlRace.Domain;

namespace RENVINIX.Atlas.Platform.Initialisers
{
    internal sealed class SqlRaceCoreAdapter : ISqlRaceCoreAdapter
    {
        private const long MbToBytesMultiplier = 1000000;

        private readonly IConfigurationService configurationService;
        private readonly ILogger logger;
        private readonly ISignalBus signalBus;

        public SqlRaceCoreAdapter(ISignalBus signalBus, ILogger logger, IConfigurationService configurationService)
        {
            this.signalBus = signalBus;
            this.logger = logger;
            this.configurationService = configurationService;
        }

        /// <summary>
        /// Subscriptions are stored on the static Core event, not on this instance, so a handler
        /// stays attached after the adapter is gone until it is removed through remove.
        /// </summary>
        public event EventHandler<CoreInitialisedEventArgs>? CoreInitialised
        {
            add => Core.CoreInitialized += value;
            remove => Core.CoreInitialized -= value;
        }

        public bool IsInitialized => Core.IsInitialized;

        public void ConfigureMetrics(bool enableLogging, bool useExternalMetrics, IPEndPoint endPoint, string connectionString)
        {
            Core.ConfigureMetrics(enableLogging, useExternalMetrics, endPoint, connectionString);
        }

        public void ConfigureServer(bool startServer, IPEndPoint serverEndPoint)
        {
            Core.ConfigureServer(startServer, serverEndPoint);
        }

        public void Initialize()
        {
            if (Core.IsInitialized)
                return;

            // The licence program name is set before Core.Initialize, so the core starts with it.
            Core.LicenceProgramName = PlatformResources.ATLASProgramName;

            Core.Initialize();
            Core.ConfigurationProcessingMetricsEnabled = true;

            // Subscribed only on the call that actually started the core, because the early return
            // above skips this line on later calls. If Core.Initialize throws, this line is never
            // reached and no handler is attached.
            Core.SQLRaceEvent += HandleCoreSQLRaceEvent;
        }

        public void SetLoggingLevel(SqlRaceLoggingLevel level)
        {
            Core.SetLoggingLevel(level.ToLogLevel());
        }

        public void TeardownMetrics()
        {
            Core.TeardownMetrics();
        }

        private void HandleCoreSQLRaceEvent(object? sender, SQLRaceEvent e)
        {
            // Only ERROR and INFO are relayed, and every other event type falls through the switch
            // and is ignored. Errors become error signals and error log entries. Info events
            // become Normal status messages and info log entries.
            switch (e.SqlRaceEventType)
            {
                case SQLRaceEventType.ERROR:
                    signalBus.SendErrorMessage(e.EventInfo);
                    logger.Error("Error event received from SQLRace. " + e.EventInfo);
                    break;

                case SQLRaceEventType.INFO:
                    signalBus.SendStatusMessage(e.EventInfo, StatusMessageState.Normal);
                    logger.Information("Info event received from SQLRace. " + e.EventInfo);
                    break;
            }
        }
    }
}
