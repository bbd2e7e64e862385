/*
 * Copies a session into a local file or another database through the session manager adapter. The
 * first Export overload creates the target folder and then either hands a file-to-file copy to
 * Ssn2SessionExporter, or exports the session to an in-memory fragmented stream and imports that
 * stream into a SQLite file named from the identifier. The ExportSettings overload loads the
 * source session, exports the parameters GetMasterSessionOnlyParams returns, and imports them into
 * a target connection string or a file path. For .ssn2 paths it also writes each matching
 * associate session to its own file. Besides whatever the adapter reports, progress is sent at
 * fixed points: 50 after export, 75 after associate sessions and 100 at the end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Platform.Interfaces.Data.Adapters;
using SELNEVO.Core;
using RENVINIX.SqlRace.Ssn2Splitter;

namespace RENVINIX.Atlas.Platform.Data.Sessions
{
    internal sealed class SessionExportService : ISessionExportService
    {
        private readonly IFileSystemProvider fileSystemProvider;
        private readonly ISessionManagerAdapter sessionManagerAdapter;

        public SessionExportService(
            IFileSystemProvider fileSystemProvider,
            ISessionManagerAdapter sessionManagerAdapter)
        {
            this.fileSystemProvider = fileSystemProvider;
            this.sessionManagerAdapter = sessionManagerAdapter;
        }

        public void Export(SessionKey sessionKey,
                           string identifier,
                           bool isSqlite,
                           string? connectionString,
                           string targetDir,
                           Action<int> progressCallback)
        {
            // The ExportSettings overload does not use this; it creates the folder of FilePath
            // only when no target connection string is given.
            if (!this.fileSystemProvider.FolderExists(targetDir))
            {
                this.fileSystemProvider.CreateFolder(targetDir);
            }

            if (isSqlite)
            {
                // Callers must pass a non-null connectionString for either branch; the nullable
                // parameter is asserted non-null here.
                ExportFromSQLite(sessionKey, connectionString!, targetDir, progressCallback);
            }
            else
            {
                // identifier is used only on this branch, to name the output file.
                ExportFromSQLRace(sessionKey, identifier, connectionString!, targetDir, progressCallback);
            }
        }

        public void Export(
            ExportSettings exportSettings,
            Action<int> progressCallback)
        {
            ExportFromSQLRace(exportSettings, progressCallback);
        }

        public string GetDatabaseVersion(string? connectionString)
        {
            // A null or empty connection string and any exception from the adapter both yield an
            // empty string.
            if (string.IsNullOrEmpty(connectionString))
            {
                return string.Empty;
            }

            try
            {
                return this.sessionManagerAdapter.GetDatabaseVersion(connectionString!);
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Exports a session from one .ssn2 file into another.
        /// </summary>
        private static void ExportFromSQLite(SessionKey sessionKey, string connectionString, string targetDir, Action<int> progressCallback)
        {
            var exporter = new Ssn2SessionExporter();

            // The key is passed in its string form, and progress reporting is left to the
            // exporter.
            exporter.Export(sessionKey.ToString(), connectionString, targetDir, progressCallback);
        }

        private void ExportFromSQLRace(SessionKey sessionKey,
                                       string identifier,
                                       string connectionString,
                                       string targetDir,
                                       Action<int> progressCallback)
        {
            // The cleaned identifier plus .ssn2 names the file; for example, an identifier that
            // cleans to Run1 gives targetDir\Run1.ssn2.
            var exportFile = Path.Combine(targetDir, this.fileSystemProvider.GetCleanFileName(identifier) + ".ssn2");

            // The whole session is exported into memory first, and 50 is reported only after that
            // export completes.
            var fragmentedMemoryStreamAdapter = this.sessionManagerAdapter.ExportSession(
                sessionKey,
                connectionString);
            progressCallback.Invoke(50);

            // Importing into a SQLite connection string whose data source is the .ssn2 path is
            // what creates the output file.
            var outputConnectionString = $"DbEngine=SQLite;Data Source={exportFile}";
            this.sessionManagerAdapter.ImportSession(
                outputConnectionString,
                fragmentedMemoryStreamAdapter.GetFragmentedMemoryStream(),
                sessionKey,
                progressCallback);
            // Reported after the import returns, in addition to any progress the import sends
            // through the same callback.
            progressCallback.Invoke(100);
        }

        private void ExportFromSQLRace(ExportSettings exportSettingsDto,
                                       Action<int> progressCallback)
        {
            // The loaded session adapter is disposed when this block ends, after all export and
            // import work and before the final 100 is reported.
            using (var sRaceSessionAdapter = this.sessionManagerAdapter.Load(
                exportSettingsDto.SessionKey,
                exportSettingsDto.ConnectionStringFrom))
            {
                var session = sRaceSessionAdapter.GetClientSession().Session;

                // When the returned subset is empty, no stream is produced and neither import
                // below runs.
                var masterSessionOnlyParameters = this.sessionManagerAdapter.GetMasterSessionOnlyParams(exportSettingsDto.ParametersToExport, session);
                IFragmentedMemoryStreamAdapter? fragmentedMemoryStreamAdapter = null;

                if (masterSessionOnlyParameters.Any())
                {
                    fragmentedMemoryStreamAdapter = this.sessionManagerAdapter.ExportSession(
                    exportSettingsDto.ConnectionStringFrom,
                    exportSettingsDto.SessionKey,
                    exportSettingsDto.FilePath,
                    masterSessionOnlyParameters,
                    exportSettingsDto.LapsToExport,
                    exportSettingsDto.CustomStartTime,
                    exportSettingsDto.CustomEndTime,
                    exportSettingsDto.ExportEvents,
                    exportSettingsDto.ExportErrors,
                    exportSettingsDto.ExportMarkers,
                    exportSettingsDto.ExportSessionConstants,
                    exportSettingsDto.ConsortiumId,
                    exportSettingsDto.SessionIdentifier,
                    progressCallback);
                }

                progressCallback.Invoke(50);

                // An empty ConnectionStringTo selects file output through FilePath; if FilePath is
                // also empty, nothing is written and only progress is reported.
                if (string.IsNullOrEmpty(exportSettingsDto.ConnectionStringTo))
                {
                    if (!string.IsNullOrEmpty(exportSettingsDto.FilePath))
                    {
                        var directory = this.fileSystemProvider.GetDirectoryPath(exportSettingsDto.FilePath);
                        if (!this.fileSystemProvider.FolderExists(directory))
                        {
                            this.fileSystemProvider.CreateFolder(directory);
                        }

                        if (fragmentedMemoryStreamAdapter != null)
                        {
                            var outputConnectionString = $"DbEngine=SQLite;Data Source={exportSettingsDto.FilePath}";
                            this.sessionManagerAdapter.ImportSession(
                                outputConnectionString,
                                fragmentedMemoryStreamAdapter.GetFragmentedMemoryStream(),
                                exportSettingsDto.SessionKey,
                                progressCallback);
                        }

                        // Associate sessions are exported only for file output, only when the
                        // loaded session has active associates, and only when FilePath contains
                        // .ssn2. This runs even if the master export produced no stream.
                        if (session != null && this.sessionManagerAdapter.GetActiveAssociateSessions(session).Any() && exportSettingsDto.FilePath.Contains(".ssn2"))
                        {
                            this.ExportAssociateSessionsFromSQLRaceToSsn2(
                                exportSettingsDto,
                                progressCallback,
                                sRaceSessionAdapter.GetClientSession());
                        }
                    }
                }
                else if (fragmentedMemoryStreamAdapter != null)
                {
                    // A target connection string receives only the master stream; associate
                    // sessions are not exported on this path.
                    this.sessionManagerAdapter.ImportSession(
                        exportSettingsDto.ConnectionStringTo,
                        fragmentedMemoryStreamAdapter.GetFragmentedMemoryStream(),
                        exportSettingsDto.SessionKey,
                        progressCallback);
                }
            }

            progressCallback.Invoke(100);
        }

        /// <summary>
        /// Exports the associate sessions of a SQLRace session to .ssn2 files.
        /// </summary>
        private void ExportAssociateSessionsFromSQLRaceToSsn2(ExportSettings exportSettingsDto,
                                                              Action<int> progressCallback,
                                                              MESL.SqlRace.Domain.IClientSession masterSession)
        {
            // Each entry pairs an associate session key with its session object.
            foreach (var associateSession in this.sessionManagerAdapter.GetActiveAssociateSessions(masterSession.Session))
            {
                // Skips the master itself and any session whose identifier does not contain the
                // master identifier, since the file suffix below is built from the identifier with
                // the master identifier's length cut from the front.
                if (associateSession.Value.Identifier.Equals(masterSession.Session.Identifier) || !associateSession.Value.Identifier.Contains(masterSession.Session.Identifier))
                {
                    continue;
                }

                // Keeps, in requested order, the requested parameter identifiers that this
                // associate session defines.
                var assoiciateSessionOnlyParameters = exportSettingsDto.ParametersToExport.Where(x => associateSession.Value.Parameters.Select(p => p.Identifier).ToList().Contains(x)).ToList();

                // An associate with none of the requested parameters is skipped and gets no file.
                if (assoiciateSessionOnlyParameters.Any())
                {
                    var parentFolder = associateSession.Value.Identifier.ToString().Remove(0, masterSession.Session.Identifier.Length);
                    // Inserts the suffix before the final five characters, the .ssn2 extension.
                    // For example, master Run1, associate Run1_B and FilePath C:\out\Run1.ssn2
                    // give suffix _B and path C:\out\Run1_B.ssn2.
                    var filePath = exportSettingsDto.FilePath.Insert(exportSettingsDto.FilePath.Length - 5, parentFolder);

                    // When the associate's lap count differs from the master's, only lap 0 is
                    // exported; otherwise the requested laps are reused.
                    var lapsToExport = masterSession.Session.LapCollection.Count != associateSession.Value.Laps.Count ? new List<int> { 0 } : exportSettingsDto.LapsToExport;
                    // Without a custom time, the start comes from the master lap at the first
                    // requested index and the end from the lap at the last one. With an empty
                    // LapsToExport both defaults are 0, so lap 0's times are used.
                    var startTime = exportSettingsDto.CustomStartTime.HasValue ? exportSettingsDto.CustomStartTime : masterSession.Session.LapCollection[exportSettingsDto.LapsToExport.FirstOrDefault()].StartTime;
                    var endTime = exportSettingsDto.CustomEndTime.HasValue ? exportSettingsDto.CustomEndTime : masterSession.Session.LapCollection[exportSettingsDto.LapsToExport.LastOrDefault()].EndTime;
                    var fragmentedMemoryStreamAdapter = this.sessionManagerAdapter.ExportSession(
                    associateSession.Value.ConnectionString,
                    associateSession.Key,
                    filePath,
                    assoiciateSessionOnlyParameters,
                    lapsToExport,
                    startTime,
                    endTime,
                    exportSettingsDto.ExportEvents,
                    exportSettingsDto.ExportErrors,
                    exportSettingsDto.ExportMarkers,
                    exportSettingsDto.ExportSessionConstants,
                    exportSettingsDto.ConsortiumId,
                    associateSession.Value.Identifier.ToString(),
                    progressCallback);
                    var outputConnectionString = $"DbEngine=SQLite;Data Source={filePath}";

                    this.sessionManagerAdapter.ImportSession(
                        outputConnectionString,
                        fragmentedMemoryStreamAdapter.GetFragmentedMemoryStream(),
                        associateSession.Key,
                        progressCallback);

                    // The associate session is disposed once its own file has been imported.
                    associateSession.Value.Dispose();
                }
            }

            // Reported once after the loop, whether or not any associate was exported.
            progressCallback.Invoke(75);
        }
    }
}
