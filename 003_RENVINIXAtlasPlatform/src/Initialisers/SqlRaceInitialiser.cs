/*
 * Starts the data-session engine through the core adapter, then brings up, in order, the live
 * session manager, the file session manager, the file session watchers and the connection
 * controllers. When the engine is already running it goes straight to those four steps. Otherwise
 * it first initialises the engine, applies the configured logging level and initialises the SQLite
 * configuration. A licence failure is turned into an Error result carrying a resource message, not
 * an exception, so the system initialiser can record it. The session manager and watcher adapters
 * are each guarded by an IsInitialised flag, so they are set up only once.
 */
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Extensions;
using RENVINIX.Atlas.Api.Initialisation;
using RENVINIX.Atlas.Platform.Data.Adapters;
using RENVINIX.Atlas.Platform.Diagnostics;
using RENVINIX.Atlas.Platform.Interfaces.Data.Adapters;
using RENVINIX.Atlas.Platform.Interfaces.Initialisation;
using RENVINIX.Atlas.Platform.Properties;
using SELNEVO.Utilities;

namespace RENVINIX.Atlas.Platform.Initialisers
{
    /// <summary>
    /// Brings up the licensed data-session engine, its session managers, the folder watchers and
    /// the database and service connection controllers.
    /// Critical priority makes it run before the Normal and Lowest initialisers.
    /// </summary>
    internal sealed class SqlRaceInitialiser : ISqlRaceInitialiser
    {
        private readonly IFileSessionManagerAdapter fileSessionManagerAdapter;
        private readonly IFileSessionWatcherAdapter fileSessionWatcherAdapter;
        private readonly IFileSessionWatcherService fileSessionWatcherService;
        private readonly ILogger logger;
        private readonly ISessionManagerAdapter sessionManagerAdapter;
        private readonly ISqlRaceCoreAdapter coreAdapter;
        private readonly ISqlRaceLogManager logManager;
        private readonly Data.SQLite.ISqliteConfigurationService sqliteConfigurationService;
        private readonly IDataConnectionController dataConnectionController;
        private readonly IServiceConnectionController serviceConnectionController;

        public SqlRaceInitialiser(ILogger logger, ISessionManagerAdapter sessionManagerAdapter, IFileSessionManagerAdapter fileSessionManagerAdapter, IFileSessionWatcherAdapter fileSessionWatcherAdapter, IFileSessionWatcherService fileSessionWatcherService, ISqlRaceCoreAdapter coreAdapter, ISqlRaceLogManager logManager, Data.SQLite.ISqliteConfigurationService sqliteConfigurationService, IDataConnectionController dataConnectionController, IServiceConnectionController serviceConnectionController)
        {
            this.dataConnectionController = dataConnectionController;
            this.serviceConnectionController = serviceConnectionController;
            this.sqliteConfigurationService = sqliteConfigurationService;
            this.logger = logger;
            this.sessionManagerAdapter = sessionManagerAdapter;
            this.fileSessionManagerAdapter = fileSessionManagerAdapter;
            this.fileSessionWatcherAdapter = fileSessionWatcherAdapter;
            this.fileSessionWatcherService = fileSessionWatcherService;
            this.coreAdapter = coreAdapter;
            this.logManager = logManager;
        }

        public Priority InitialisationPriority => Priority.Critical;
        public string InitialisationText => PlatformResources.InitialisationTextSqlRaceCoreInitialize;

        public InitialisationResult Initialise()
        {
            // If the engine is already running, only the managers, watchers and connections are set
            // up. The logging level is not reapplied, and no licence error can occur on this path.
            if (coreAdapter.IsInitialized)
            {
                InitialiseSessionManager();
                InitialiseFileSessionManager();
                InitialiseFileSessionWatcher();
                InitialiseConnections();

                return InitialisationResult.Success;
            }

            logger.Trace("Starting SQLRace Core.Initialize...");

            try
            {
                // The core must be running before the logging level, the SQLite configuration and
                // the managers below are touched. If this call throws, none of them runs.
                coreAdapter.Initialize();

                logManager.SetConfiguredLoggingLevel();
                sqliteConfigurationService.Initialize();

                InitialiseSessionManager();
                InitialiseFileSessionManager();
                InitialiseFileSessionWatcher();
                InitialiseConnections();
            }
            catch (LicenceException ex)
            {
                // Only licence exceptions are caught here, and any other exception from the steps
                // above propagates out of Initialise. A licence failure leaves the managers,
                // watchers and connections unstarted.
                logger.Error("SqlRace LicenceException: {0}", ex.Message);

                // The result carries Error status and the licensing message from resources.
                // Whether the system initialiser stops on it depends on this result's
                // IsFatalError, which this class does not set explicitly.
                var initialisationResult = new InitialisationResult(InitialisationStatus.Error, PlatformResources.LicensingInitialisationErrorMessage);
                return initialisationResult;
            }

            // Reached only when every step in the try block has completed.
            logger.Trace("Completed SQLRace Core.Initialize");
            return InitialisationResult.Success;
        }

        private void InitialiseFileSessionManager()
        {
            // Skipped when already initialised, which lets both paths of Initialise call this
            // without repeating the setup.
            if (!fileSessionManagerAdapter.IsInitialised)
                fileSessionManagerAdapter.InitialiseFileSessionManager();
        }

        private void InitialiseFileSessionWatcher()
        {
            if (!fileSessionWatcherAdapter.IsInitialised)
                fileSessionWatcherAdapter.InitialiseFileSessionWatcher();

            // Watching is started on every call, whether or not the watcher adapter was already
            // initialised. Failures here are logged and swallowed, so a problem with a configured
            // folder does not fail engine startup.
            try
            {
                fileSessionWatcherService.StartWatchingAllConfiguredFolders();
            }
            catch (Exception ex)
            {
                logger.Error("StartWatchingAllConfiguredFolders error: {0}", ex.Message);
            }
        }

        /// <summary>
        /// The database and service connections are listed and their states checked from here on;
        /// a repeat call does nothing.
        /// </summary>
        private void InitialiseConnections()
        {
            dataConnectionController.Initialise();
            serviceConnectionController.Initialise();
        }

        private void InitialiseSessionManager()
        {
            if (!sessionManagerAdapter.IsInitialised)
                sessionManagerAdapter.InitialiseSessionManager();
        }
    }
}
