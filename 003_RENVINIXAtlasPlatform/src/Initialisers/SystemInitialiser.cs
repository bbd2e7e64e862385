/*
 * Drives the whole startup sequence. Start notifies the startup-progress initialisers, begins
 * loading hardware information in the background and logs the startup banner once that load ends.
 * It then runs every other injected initialiser in descending priority order, publishing each
 * one's text as a status message and collecting each non-successful result. After the run it sets
 * telemetry credentials, sends two telemetry events and throws if a fatal result was collected.
 * Otherwise it signals completion to the progress initialisers, posts a ready or warning status,
 * saves configuration and announces that the system is initialised.
 */
using System.Reflection;
using System.Text;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Configuration;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Exceptions;
using RENVINIX.Atlas.Api.Extensions;
using RENVINIX.Atlas.Api.Initialisation;
using RENVINIX.Atlas.Api.Plugins;
using RENVINIX.Atlas.Api.Signals;
using RENVINIX.Atlas.Platform.Diagnostics.AppInsights;
using RENVINIX.Atlas.Platform.Interfaces.Initialisation;
using RENVINIX.Atlas.Platform.Properties;
using Microsoft.ApplicationInsights.DataContracts;

namespace RENVINIX.Atlas.Platform.Initialisers
{
    internal sealed class SystemInitialiser : InitialiserBase, ISystemInitialiser
    {
        private readonly IAssemblyInfoProvider assemblyInfoProvider;
        private readonly IConfigurationService configurationService;
        private readonly IInitialisationStatusCoordinator initialisationStatusCoordinator;
        private readonly IEnumerable<IInitialise> initialisers;
        private readonly ILicenceService licenceService;
        private readonly ILogger logger;
        private readonly IAtlasPluginManager pluginManager;
        private readonly ISignalBus signalBus;
        private readonly ISystemEnvironmentInfoProvider systemEnvironmentInfoProvider;
        private readonly ITelemetryClient telemetryClient;
        /// <summary>
        /// Collects every result whose status is not Success during RunInitialisers. It is only
        /// ever added to, never cleared, and it drives both the fatal check and the failure count
        /// in StartUpComplete.
        /// </summary>
        private readonly IList<InitialisationResult> unsuccessfulInitialisationResults = new List<InitialisationResult>();

        public SystemInitialiser(ILogger logger, ISignalBus signalBus, IAssemblyInfoProvider assemblyInfoProvider, ISystemEnvironmentInfoProvider systemEnvironmentInfoProvider, IInitialisationStatusCoordinator initialisationStatusCoordinator, IEnumerable<IInitialise> initialisers, IConfigurationService configurationService, ITelemetryClient telemetryClient, ILicenceService licenceService, IAtlasPluginManager pluginManager) : base(logger, initialisationStatusCoordinator)
        {
            this.logger = logger;
            this.signalBus = signalBus;
            this.assemblyInfoProvider = assemblyInfoProvider;
            this.systemEnvironmentInfoProvider = systemEnvironmentInfoProvider;
            this.initialisationStatusCoordinator = initialisationStatusCoordinator;
            this.initialisers = initialisers;
            this.configurationService = configurationService;
            this.telemetryClient = telemetryClient;
            this.licenceService = licenceService;
            this.pluginManager = pluginManager;
        }

        /// <summary>
        /// Built afresh on each read, so the hardware values reflect whatever the provider holds at
        /// that moment. That is why LogStartup runs only after the hardware load ends.
        /// </summary>
        public string[] StartupLogs
            => new[]
               {
                   "========================================================",
                   "Starting ATLAS",
                   "Atlas Version        : " + assemblyInfoProvider.GetVersion(),
                   "User ScopeIdentity   : " + systemEnvironmentInfoProvider.CurrentUsername,
                   "Machine Name         : " + systemEnvironmentInfoProvider.MachineName,
                   "Operating System     : " + systemEnvironmentInfoProvider.OSVersion,
                   ".NET Version         : " + systemEnvironmentInfoProvider.DotNetFrameworkVersion,
                   "Processor            : " + systemEnvironmentInfoProvider.Processor,
                   "Processor Count      : " + systemEnvironmentInfoProvider.ProcessorCount,
                   "Total Memory         : " + systemEnvironmentInfoProvider.TotalPhysicalMemory,
                   "Time Zone            : " + systemEnvironmentInfoProvider.TimeZone
               };

        public void Start()
        {
            StartUpBegin();
            logger.Trace("Starting system initialiser...");
            // The continuation is not awaited. The banner is logged whenever the load ends,
            // possibly while initialisers are still running, and it runs whether the load
            // succeeded or faulted.
            systemEnvironmentInfoProvider.LoadHardwareInformationAsync().ContinueWith(task =>
            {
                LogStartup();
            });

            RunInitialisers();

            if (telemetryClient.IsEnabled)
            {
                // Credentials are set only when telemetry is enabled, and always before the two
                // events below are tracked.
                telemetryClient.SetClientCredentials(licenceService.LicenceOwnerName);
            }

            TrackAtlasStarted();
            TrackSqlRaceInitialised();

            // Throwing here skips StartUpComplete. On a fatal result, the progress initialisers
            // never hear of completion, configuration is not saved, and neither the
            // SystemInitialised signal nor InitialisationCompleted is raised.
            CheckForFatalInitialisationResults();

            StartUpComplete();
        }

        private void CheckForFatalInitialisationResults()
        {
            if (!unsuccessfulInitialisationResults.Any())
                return;

            // RunInitialisers stops at the first fatal result, so one Start adds at most one fatal
            // entry, which SingleOrDefault relies on. Results that failed without being fatal let
            // startup finish with a warning.
            var result = unsuccessfulInitialisationResults.SingleOrDefault(x => x.IsFatalError);

            if (result == null)
                return;  // Not a fatal error.

            throw new FatalInitialisationException(result);
        }

        private IEnumerable<IInitialise> GetRunInitialisers()
        {
            // Startup-progress initialisers are excluded because they only receive the begin and
            // complete hooks. OrderByDescending puts higher Priority values first, and because
            // LINQ ordering is stable, initialisers of equal priority keep their registration
            // order. The query is lazy and is enumerated once, by RunInitialisers.
            return initialisers.Where(x => !(x is IStartupProgressInitialiser)).OrderByDescending(x => x.InitialisationPriority);
        }

        private void LogStartup()
        {
            foreach (string log in StartupLogs)
            {
                logger.Information(log);
            }
        }

        private void RunInitialisers()
        {
            var runInitialisers = GetRunInitialisers();

            foreach (IInitialise initialiser in runInitialisers)
            {
                // The text is published before the initialiser runs, so listeners show what is in
                // progress rather than what has finished.
                RaiseStatusChangedNotification(initialiser.InitialisationText);

                InitialisationResult initialisationResult = initialiser.Initialise();
                logger.Trace("Initialisation result Status:{0}  ErrorMessage {1}", initialisationResult.Status, initialisationResult.ErrorMessage ?? "none");

                if (initialisationResult.Status != InitialisationStatus.Success)
                {
                    unsuccessfulInitialisationResults.Add(initialisationResult);
                }

                // A fatal result ends the loop, so no later, lower-priority initialiser runs. A
                // non-fatal failure is only recorded and the loop continues.
                if (initialisationResult.IsFatalError)
                    break;
            }
        }

        private void StartUpBegin()
        {
            var initialisationProgress = initialisers.OfType<IStartupProgressInitialiser>();

            foreach (var initialiser in initialisationProgress)
            {
                initialiser.OnStartupBegin();
            }
        }

        private void StartUpComplete()
        {
            var initialisationProgress = initialisers.OfType<IStartupProgressInitialiser>();

            foreach (var initialiser in initialisationProgress)
            {
                initialiser.OnStartupComplete();
            }

            logger.Trace("System initialised.");

            if (unsuccessfulInitialisationResults.Any())
            {
                string statusMessage;

                int failedInitialisedServicesCount = unsuccessfulInitialisationResults.Count;

                // For example, three failed results give the many-failures text formatted with 3,
                // and exactly one gives the single-failure text. With none, the ready message is
                // sent instead.
                if (failedInitialisedServicesCount > 1)
                {
                    statusMessage = string.Format(PlatformResources.StatusMessageManyPluginInitialisationsFailed,
                        failedInitialisedServicesCount);
                }
                else
                {
                    statusMessage = PlatformResources.StatusMessageOnePluginInitialisationFailed;
                }
                signalBus.SendStatusMessage(statusMessage, Api.Status.StatusMessageState.Warning);
            }
            else
            {
                signalBus.SendStatusMessageReady();
            }

            // Pending configuration changes are saved only here, so a run that throws a fatal
            // error never reaches this save.
            configurationService.SaveChanges();

            signalBus.Send(new SystemInitialised());

            // Raised last, after the signal bus has announced SystemInitialised.
            initialisationStatusCoordinator.RaiseInitialisationCompleted();
        }

        private void TrackAtlasStarted()
        {
            var eventTelemetry = new EventTelemetry("Atlas Started") {Timestamp = DateTime.UtcNow};

            var loadedPluginsBuilder = new StringBuilder();

            var loadedPlugins = pluginManager.GetAllPluginsOfType<IAtlasPlugin>();

            foreach (var plugin in loadedPlugins)
            {
                var pluginAssembliy = Assembly.GetAssembly(plugin.GetType());

                if (!string.IsNullOrEmpty(plugin.DisplayName))
                    loadedPluginsBuilder.Append($"{plugin.DisplayName}, ");

                // Each plugin adds one line: its display name followed by a comma when it has one,
                // then its assembly full name with the exact text ", Culture=neutral,
                // PublicKeyToken=null" removed. Names of assemblies with another culture or a
                // public key token keep those parts.
                loadedPluginsBuilder.AppendLine(pluginAssembliy.FullName.Replace(", Culture=neutral, PublicKeyToken=null", string.Empty));
            }

            eventTelemetry.Properties.Add("LoadedPlugins", loadedPluginsBuilder.ToString());

            telemetryClient.TrackEvent(eventTelemetry);
        }

        private void TrackSqlRaceInitialised()
        {
            var eventTelemetry = new EventTelemetry("SQL Race Initialised");
            // Sent on every Start that reaches this point, including runs with failed
            // initialisers, because it comes before the fatal check.
            eventTelemetry.Properties.Add("LicenceProgram", licenceService.LicenceProgramName);
            eventTelemetry.Properties.Add("LicenceOwner", licenceService.LicenceOwnerName);

            telemetryClient.TrackEvent(eventTelemetry);
        }
    }
}
