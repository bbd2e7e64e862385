/*
 * Works out every per-user folder and file path the program uses from three roots (documents,
 * roaming application data, local application data) once, at construction, and keeps them in
 * read-only properties, together with the build versions and paths next to the running program.
 * The roots come either from the system's special folders or from a given base folder. It also
 * reports free space on a path's drive, and it recognises paths inside any user's profile so they
 * can be remapped onto the current user's profile.
 */
using System;
using System.IO;
using System.Reflection;
using RENVINIX.Atlas.Api;

namespace RENVINIX.Atlas.Platform
{
    /// <summary>
    /// Paths under the user's Documents, roaming and local application data folders. The roaming
    /// configuration file is the one the Bootstrapper reads for logging. A base folder given to the
    /// constructor stands in for the user profile (Documents, Roaming and Local beneath it).
    /// </summary>
    internal sealed class AtlasEnvironmentInfoProvider : IAtlasEnvironmentInfoProvider
    {
        /// <summary>
        /// These two folder names are repeated under each of the three roots, so the documents,
        /// roaming and local trees share the same two-level layout.
        /// </summary>
        private const string CompanyFolderName = "Contoso Instruments";
        private const string AtlasFolderName = "ATLAS 10";

        /// <summary>
        /// GetPathInsideUserProfile treats the parent of this folder as the folder that holds every
        /// profile, and RemapLocalUserPath joins relative parts onto this folder.
        /// </summary>
        private readonly string userProfilePath;

        public AtlasEnvironmentInfoProvider()
            : this(null)
        {
        }

        /// <summary>
        /// A null or empty base folder falls back to the real special folders, and the public
        /// constructor always passes null.
        /// </summary>
        internal AtlasEnvironmentInfoProvider(string baseFolder)
        {
            string documents, roaming, local;
            if (string.IsNullOrEmpty(baseFolder))
            {
                // On this branch the profile root comes from its own special folder, so Documents
                // and the application-data folders are not assumed to lie beneath it.
                userProfilePath = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                documents = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                roaming = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                local = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            }
            else
            {
                userProfilePath = baseFolder;
                documents = Path.Combine(baseFolder, "Documents");
                roaming = Path.Combine(baseFolder, "Roaming");
                local = Path.Combine(baseFolder, "Local");
            }

            // The documents tree is laid out as documents\<company>\<product>\..., so the
            // workbooks end up in documents\<company>\<product>\Workbooks.
            DorroTorAppliedTechnologiesRootFolder = Path.Combine(documents, CompanyFolderName);
            MyDocumentsAtlasRootFolder = Path.Combine(DorroTorAppliedTechnologiesRootFolder, AtlasFolderName);
            SQLRaceFolderPath = Path.Combine(DorroTorAppliedTechnologiesRootFolder, "SQL Race");
            WorkbooksFolderPath = Path.Combine(MyDocumentsAtlasRootFolder, "Workbooks");
            WorkbooksBackupFolderPath = Path.Combine(MyDocumentsAtlasRootFolder, "Workbook Backups");
            CrashReportsFolderPath = Path.Combine(MyDocumentsAtlasRootFolder, "Crash Reports");
            FunctionsFolderPath = Path.Combine(MyDocumentsAtlasRootFolder, "Functions");
            ConstantsFolderPath = Path.Combine(MyDocumentsAtlasRootFolder, "Constants");

            // Atlas9RootPath takes this same roaming value, so both properties always name one
            // folder.
            RoamingProfilePath = Path.Combine(roaming, CompanyFolderName, AtlasFolderName);
            Atlas9RootPath = RoamingProfilePath;
            UserConfigFolderPath = Path.Combine(RoamingProfilePath, "Configuration");
            UserConfigFilePath = Path.Combine(UserConfigFolderPath, "roaming.user.config");

            var localAtlasFolder = Path.Combine(local, CompanyFolderName, AtlasFolderName);
            LogFolderPath = Path.Combine(localAtlasFolder, "Logs");
            LocalAppDataTempPath = Path.Combine(localAtlasFolder, "Temp");

            // The friendly name gets ".dll.config" appended inside the program's base directory: a
            // friendly name of "App" gives <base>\App.dll.config.
            ExeConfigurationFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, AppDomain.CurrentDomain.FriendlyName + ".dll.config");
            LicenceManagerLocation = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LicenceManager.exe");
            // The entry assembly can be null, and then this assembly's version is used instead; a
            // missing version gives null rather than an exception.
            AtlasBuildVersion = (Assembly.GetEntryAssembly() ?? typeof(AtlasEnvironmentInfoProvider).Assembly).GetName().Version?.ToString();
            // This is the version of the assembly that defines the referenced Core type.
            SQLRaceBuildVersion = typeof(MESL.SqlRace.Domain.Core).Assembly.GetName().Version?.ToString();
        }

        public string Atlas9RootPath { get; }

        public string AtlasBuildVersion { get; }

        public string ConstantsFolderPath { get; }

        public string CrashReportsFolderPath { get; }

        public string DorroTorAppliedTechnologiesRootFolder { get; }

        public string ExeConfigurationFilePath { get; }

        public string FunctionsFolderPath { get; }

        public string LicenceManagerLocation { get; }

        public string LocalAppDataTempPath { get; }

        public string LogFolderPath { get; }

        public string MyDocumentsAtlasRootFolder { get; }

        public string RoamingProfilePath { get; }

        public string SQLRaceBuildVersion { get; }

        public string SQLRaceFolderPath { get; }

        public string UserConfigFilePath { get; }

        public string UserConfigFolderPath { get; }

        public string WorkbooksBackupFolderPath { get; }

        public string WorkbooksFolderPath { get; }

        public bool GetDiskFreeSpace(string path, out ulong totalBytes, out ulong totalFreeBytes, out ulong freeBytesAvailable)
        {
            // All three outputs start at zero, so they hold zeros whenever the method returns
            // false.
            totalBytes = totalFreeBytes = freeBytesAvailable = 0;
            try
            {
                // GetFullPath runs first so that a relative path resolves against the current
                // directory before its root is taken: "data\x" with C:\work as the current
                // directory gives drive C:\. A null path raises an ArgumentException subtype and
                // ends as false, and so does an unready drive, through IOException.
                var drive = new DriveInfo(Path.GetPathRoot(Path.GetFullPath(path)));
                totalBytes = (ulong)drive.TotalSize;
                totalFreeBytes = (ulong)drive.TotalFreeSpace;
                freeBytesAvailable = (ulong)drive.AvailableFreeSpace;
                return true;
            }
            catch (Exception ex) when (ex is IOException || ex is ArgumentException || ex is UnauthorizedAccessException)
            {
                return false;
            }
        }

        /// <summary>
        /// True for a path below any user's profile folder, the current user's or another user's,
        /// but not for a profile folder itself.
        /// </summary>
        public bool IsWithinAnyUserPath(string path)
        {
            return GetPathInsideUserProfile(path) != null;
        }

        /// <summary>
        /// With a profile of C:\Users\me, the path C:\Users\other\Documents\a.txt gives
        /// "Documents\a.txt", which becomes C:\Users\me\Documents\a.txt; a path outside every
        /// profile comes back unchanged.
        /// </summary>
        public string RemapLocalUserPath(string path)
        {
            var relativePath = GetPathInsideUserProfile(path);
            return relativePath == null ? path : Path.Combine(userProfilePath, relativePath);
        }

        /// <summary>
        /// The part of the path below &lt;users folder&gt;\&lt;user name&gt;, or null when the path is not
        /// inside any user's profile.
        /// </summary>
        private string GetPathInsideUserProfile(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }

            // The trailing separator is trimmed so that "C:\Users\me\" gives C:\Users and not
            // C:\Users\me. A profile at a drive root has no parent, and then nothing matches.
            var usersFolder = Path.GetDirectoryName(Path.TrimEndingDirectorySeparator(userProfilePath));
            if (string.IsNullOrEmpty(usersFolder))
            {
                return null;
            }

            var relativeToUsers = Path.GetRelativePath(usersFolder, Path.GetFullPath(path));
            // "." means the path is the users folder itself, and a leading ".." means it lies
            // outside that folder. A rooted result means another drive, where GetRelativePath
            // hands back the path unchanged.
            if (relativeToUsers == "." || relativeToUsers.StartsWith("..", StringComparison.Ordinal) || Path.IsPathRooted(relativeToUsers))
            {
                return null;
            }

            // The first separator ends the user-name segment. "other\Documents\a.txt" gives
            // "Documents\a.txt", while a bare "other" is a profile folder with nothing below it,
            // so it gives null.
            var separator = relativeToUsers.IndexOfAny(new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar });
            return separator < 0 ? null : relativeToUsers.Substring(separator + 1);
        }
    }
}
