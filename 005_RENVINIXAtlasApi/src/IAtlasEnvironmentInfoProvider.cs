namespace RENVINIX.Atlas.Api
{
    /// <summary>
    /// The program's folders, files and versions on this machine.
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

        /// <summary>
        /// Reads the size and free space of the disk holding the path; false when it cannot be read.
        /// </summary>
        bool GetDiskFreeSpace(string path, out ulong totalBytes, out ulong totalFreeBytes, out ulong freeBytesAvailable);

        bool IsWithinAnyUserPath(string path);

        /// <summary>
        /// Maps a path under another user's folders onto the current user's.
        /// </summary>
        string RemapLocalUserPath(string path);
    }
}
