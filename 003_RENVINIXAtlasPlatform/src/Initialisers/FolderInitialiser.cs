/*
 * Creates at startup each folder the application expects on disk: two root folders, the
 * data-session engine folder, the configured log folder, the roaming profile, workbook and
 * workbook backup folders, crash reports and user configuration. Most paths come from the
 * environment info provider, and only the log folder is read from configuration. Every folder goes
 * through one check-then-create helper, so a folder that already exists is left alone and running
 * the initialiser again creates nothing new.
 */
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Configuration;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Platform.Interfaces.Initialisation;
using RENVINIX.Atlas.Platform.Properties;

namespace RENVINIX.Atlas.Platform.Initialisers
{
    internal sealed class FolderInitialiser : IFolderInitialiser
    {
        private readonly IAtlasEnvironmentInfoProvider atlasEnvironmentInfoProvider;
        private readonly IConfigurationService configurationService;
        private readonly IFileSystemProvider fileSystemProvider;
        private readonly ILogger logger;

        public FolderInitialiser(IFileSystemProvider fileSystemProvider, IConfigurationService configurationService, IAtlasEnvironmentInfoProvider atlasEnvironmentInfoProvider, ILogger logger)
        {
            this.fileSystemProvider = fileSystemProvider;
            this.configurationService = configurationService;
            this.atlasEnvironmentInfoProvider = atlasEnvironmentInfoProvider;
            this.logger = logger;
        }

        public Priority InitialisationPriority => Priority.Normal;
        public string InitialisationText => PlatformResources.InitialisationTextFolderInitialiser;

        /// <summary>
        /// Folders are handled in this order. An exception from the file system provider stops the
        /// sequence at that folder and propagates out, so later folders are not created and no
        /// result is returned. Success comes back only when every step has completed.
        /// </summary>
        public InitialisationResult Initialise()
        {
            EnsureDorroTorAppliedTechnologiesRootFolderExists();
            EnsureSQLRaceFolderPathFolderExists();
            EnsureMyDocumentsAtlasRootFolderExists();
            EnsureLogsFolderExists();
            EnsureRoamingProfileFolderExists();
            EnsureWorkbooksBackupFolderExists();
            EnsureWorkbooksFolderExists();
            EnsureCrashReportsFolderExists();
            EnsureUserConfigurationFolderExists();

            return InitialisationResult.Success;
        }

        private void EnsureCrashReportsFolderExists()
        {
            logger.Trace("Ensuring Crash Reports folder exists");
            EnsureFolderExists(atlasEnvironmentInfoProvider.CrashReportsFolderPath);
        }

        /// <summary>
        /// Checks first and creates only when the folder is missing. The path is not tested for
        /// null or empty here, so a caller with an optional path, such as the log folder, filters
        /// those values out before calling.
        /// </summary>
        private void EnsureFolderExists(string folderPath)
        {
            if (fileSystemProvider.FolderExists(folderPath))
                return;

            fileSystemProvider.CreateFolder(folderPath);
        }

        private void EnsureLogsFolderExists()
        {
            logger.Trace("Ensuring Logs folder exists");

            // The boolean result is not checked; a missing setting comes back empty, like an empty
            // one, and names no folder to create.
            configurationService.TryGetStringValue(PlatformResources.ConfigurationDiagnostics, PlatformResources.ConfigurationLogging,
                PlatformResources.ConfigurationLogFolderPath, out string logFolderPath);

            if (!string.IsNullOrEmpty(logFolderPath))
                EnsureFolderExists(logFolderPath);
        }

        private void EnsureDorroTorAppliedTechnologiesRootFolderExists()
        {
            logger.Trace("Ensuring DorroTor Applied Technologies folder exists");
            EnsureFolderExists(atlasEnvironmentInfoProvider.DorroTorAppliedTechnologiesRootFolder);
        }

        private void EnsureSQLRaceFolderPathFolderExists()
        {
            logger.Trace("Ensuring SQLRace folder exists");
            EnsureFolderExists(atlasEnvironmentInfoProvider.SQLRaceFolderPath);
        }

        private void EnsureMyDocumentsAtlasRootFolderExists()
        {
            logger.Trace("Ensuring ATLAS root folder exists");
            EnsureFolderExists(atlasEnvironmentInfoProvider.MyDocumentsAtlasRootFolder);
        }

        private void EnsureRoamingProfileFolderExists()
        {
            logger.Trace("Ensuring Roaming Profile folder exists");
            EnsureFolderExists(atlasEnvironmentInfoProvider.RoamingProfilePath);
        }

        private void EnsureUserConfigurationFolderExists()
        {
            logger.Trace("Ensuring User Configuration folder exists");
            EnsureFolderExists(atlasEnvironmentInfoProvider.UserConfigFolderPath);
        }

        private void EnsureWorkbooksBackupFolderExists()
        {
            logger.Trace("Ensuring Workbooks Backup folder exists");
            EnsureFolderExists(atlasEnvironmentInfoProvider.WorkbooksBackupFolderPath);
        }

        private void EnsureWorkbooksFolderExists()
        {
            logger.Trace("Ensuring Workbooks folder exists");
            EnsureFolderExists(atlasEnvironmentInfoProvider.WorkbooksFolderPath);
        }
    }
}
