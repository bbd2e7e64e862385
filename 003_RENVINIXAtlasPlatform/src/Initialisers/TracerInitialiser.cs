/*
 * Points the global tracer singleton at a tracing file inside the configured log folder. Lowest
 * priority places it after the Critical and Normal initialisers in the system initialiser's
 * descending order. The lookup result is not checked, and for an empty folder value Path.Combine
 * returns just the file name, so tracing then goes to a path relative to the current working
 * directory.
 */
using System.IO;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Configuration;
using RENVINIX.Atlas.Api.Initialisation;
using RENVINIX.Atlas.Diagnostics.Tracer;
using RENVINIX.Atlas.Platform.Properties;

namespace RENVINIX.Atlas.Platform.Initialisers
{
    internal sealed class TracerInitialiser : IInitialise
    {
        private const string TracingFilename = "AtlasTracing.txt";
        private readonly IConfigurationService configurationService;

        public TracerInitialiser(IConfigurationService configurationService)
        {
            this.configurationService = configurationService;
        }

        public Priority InitialisationPriority => Priority.Lowest;
        public string InitialisationText => PlatformResources.InitialisationTextTracerInitialize;

        public InitialisationResult Initialise()
        {
            configurationService.TryGetStringValue(PlatformResources.ConfigurationDiagnostics, PlatformResources.ConfigurationLogging,
                PlatformResources.ConfigurationLogFolderPath, out string loggingPath);

            string tracingPath = Path.Combine(loggingPath, TracingFilename);

            TracerManager.Instance.TracingPath = tracingPath;

            return InitialisationResult.Success;
        }
    }
}
