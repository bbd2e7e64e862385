/*
 * Reads session summaries from SQLite session database files, given either an explicit file list
 * or a folder to search. Files whose extension is not supported are dropped. Each remaining file
 * is queried through its own non-pooled connection string, and its summaries are tagged with the
 * file they came from. A file that fails is logged as a warning and skipped, and the combined list
 * is trimmed to the result limit.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Search;

namespace RENVINIX.Atlas.Platform.Data.DataSource
{
    internal class SqliteFileProcessor : ISqliteFileProcessor
    {
        private const string SqLiteDbEngineConfig = @"DbEngine=SQLite";
        private readonly IFileSystemProvider fileSystemProvider;
        private readonly ILogger logger;
        private readonly ISessionQueryService sessionQueryService;
        /// <summary>
        /// Compared case-insensitively, so .SSN2 also qualifies.
        /// </summary>
        private static readonly string[] SupportedFileExtensions = {".ssn2", ".ssndb"};

        public SqliteFileProcessor(IFileSystemProvider fileSystemProvider, ISessionQueryService sessionQueryService, ILogger logger)
        {
            this.fileSystemProvider = fileSystemProvider;
            this.sessionQueryService = sessionQueryService;
            this.logger = logger;
        }

        public IEnumerable<ISessionSummary> LoadSessionSummariesForFiles(IEnumerable<string> filePaths, Expression expression,
            int? resultLimit, CancellationToken token, IProgressSessionProcessingStatusUpdate progress)
        {
            var summaries = new List<ISessionSummary>();

            var sqliteFiles = filePaths.Where(file => SupportedFileExtensions.Any(extension => extension.Equals(fileSystemProvider.GetExtension(file), StringComparison.OrdinalIgnoreCase))).ToList();
            int sessionCount = 0;

            foreach (var sqliteFile in sqliteFiles)
            {
                try
                {
                    var dbConfigString = $"{SqLiteDbEngineConfig};Data Source={sqliteFile};Pooling=false;";
                    // Each file is queried with the full limit, and no limit means Int32.MaxValue.
                    // For example, with a limit of 10 and three files returning 10 each, 30
                    // summaries are gathered and only the first 10 in file order are returned.
                    var newSummaries = sessionQueryService.LoadSessionSummaries(dbConfigString, resultLimit ?? Int32.MaxValue, expression).ToList();
                    newSummaries.ForEach(x => x.FileSessionPath = sqliteFile);
                    summaries.AddRange(newSummaries);
                    // The counter advances only after a file loads, so if the second of three
                    // files fails, the reports are 1 of 3 and then 2 of 3.
                    progress.ReportSessionProcessingStatusLoadingUnprocessedSessions(++sessionCount, sqliteFiles.Count);
                }
                catch (Exception ex)
                {
                    logger.Warning($"Unable to load session summaries from sqlite file {sqliteFile}", ex);
                }
            }

            if (resultLimit != null && summaries.Count > resultLimit)
            {
                return summaries.Take(resultLimit.Value);
            }

            return summaries;
        }

        public IEnumerable<ISessionSummary> LoadSessionSummariesForFolder(string folderPath, bool includeSubdirectories, Expression expression,
            int? resultLimit, CancellationToken token, IProgressSessionProcessingStatusUpdate progress)
        {
            var option = includeSubdirectories ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;
            var files = new List<string>();

            // Runs one search per extension, so all matches for the first extension come before
            // those for the second. The list is filtered by extension again in
            // LoadSessionSummariesForFiles.
            foreach (var extension in SupportedFileExtensions)
            {
                files.AddRange(fileSystemProvider.GetFilesInFolder(folderPath, $"*{extension}", option));
            }

            return LoadSessionSummariesForFiles(files, expression, resultLimit, token, progress);
        }
    }
}
