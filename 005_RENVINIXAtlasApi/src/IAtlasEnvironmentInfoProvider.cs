namespace RENVINIX.Atlas.Api
{
    /// <summary>
    /// The folders and files the program uses for this user, and the program's versions.
    /// </summary>
    public interface IAtlasEnvironmentInfoProvider
    {
        string Atlas9RootPath { get; }

        string AtlasBuildVersion { get; }

        string ConstantsFolderPath { get; }

        string CrashReportsFolderPath { get; }

        string DorroTorAppliedTechnologiesRootFolder { get; }

        string ExeConfigurationFilePath { get; }

        string FunctionsFolderPath { get; }

        string LicenceManagerLocation { get; }

        string LocalAppDataTempPath { get; }

        string LogFolderPath { get; }

        string MyDocumentsAtlasRootFolder { get; }

        string RoamingProfilePath { get; }

        string SQLRaceBuildVersion { get; }

        string SQLRaceFolderPath { get; }

        string UserConfigFilePath { get; }

        string UserConfigFolderPath { get; }

        string WorkbooksBackupFolderPath { get; }

        string WorkbooksFolderPath { get; }

        bool GetDiskFreeSpace(string path, out ulong totalBytes, out ulong totalFreeBytes, out ulong freeBytesAvailable);

        /// <summary>
        /// True when the path lies inside a user profile folder, this user's or another's.
        /// </summary>
        bool IsWithinAnyUserPath(string path);

        /// <summary>
        /// Moves a path inside some user's profile folder to the same place in this user's profile.
        /// </summary>
        string RemapLocalUserPath(string path);
    }
}
