/*
 * Loads session summaries from .ssn2 files, opening each one as a SQLite database through the
 * session query service and tagging every summary with the path it came from. The folder method
 * lists matching files, recursively if asked, and passes their full paths to the file-list method,
 * which filters by extension again. A file that fails to load is logged as a warning and skipped,
 * so the result holds summaries only from files that loaded completely.
 */
namespace RENVINIX.Atlas.Platform.Data.DataSource
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using Api;
    using Api.Data.Sessions;
    using Api.Diagnostics;
    using Api.Core.Diagnostics;
    using SELNEVO.Core;

    internal class Ssn2FileProcessor : ISsn2FileProcessor
    {
        /// <summary>
        /// Engine selector that starts every connection string built below.
        /// </summary>
        private const string SqLiteDbEngineConfig = "DbEngine=SQLite";
        private readonly IFileSystemProvider fileSystemProvider;
        private readonly ILogger logger;
        private readonly ISessionQueryService sessionQueryService;

        public Ssn2FileProcessor(IFileSystemProvider fileSystemProvider,
                                 ISessionQueryService sessionQueryService,
                                 ILogger logger)
        {
            this.fileSystemProvider = fileSystemProvider;
            this.sessionQueryService = sessionQueryService;
            this.logger = logger;
            // Fixed extension, used both to enumerate folder files and to filter explicit file
            // lists.
            FileExtension = ".ssn2";
        }

        public string FileExtension { get; }

        public SessionKey ComputeFileSessionKey(string filePath)
        {
            return SessionKey.Empty;
        }

        public IList<ISessionSummary> LoadSessionSummariesFromFiles(IList<string> files)
        {
            var sessionSummaries = new List<ISessionSummary>();

            // The comparison is ordinal and ignores case, so "run.SSN2" passes while "run.ssn" is
            // dropped silently; the filter runs lazily inside the foreach.
            var ssnFiles =
                files
                .Where(x => string.Compare(fileSystemProvider.GetExtension(x), FileExtension,
                                           StringComparison.OrdinalIgnoreCase) == 0);

            foreach (var ssn2File in ssnFiles)
            {
                try
                {
                    var connectionString =
                        $"{SqLiteDbEngineConfig};Data Source={ssn2File};Pooling=false;";

                    // ToList forces the whole query inside the try, so enumeration errors are
                    // caught here and the summaries can be tagged before they are added.
                    var fileSessionSummaries =
                        sessionQueryService.LoadSessionSummaries(connectionString).ToList();

                    // The "FileSessionPath" property lets callers map each summary back to its
                    // source file.
                    fileSessionSummaries
                        .ForEach(x => x.Properties["FileSessionPath"] = ssn2File);

                    sessionSummaries
                        .AddRange(fileSessionSummaries);
                }
                catch (Exception ex)
                {
                    // AddRange comes after all the steps that can fail, so a failing file adds no
                    // partial summaries, and the loop carries on with the next file.
                    logger.Warning("Unable to load session summaries from ssn2 file " + ssn2File,
                                   ex);
                }
            }

            return sessionSummaries;
        }

        public IList<ISessionSummary> LoadSessionSummariesFromFolder(string folder,
                                                                     bool processSubfolders)
        {
            // Example: processSubfolders true gives AllDirectories, so nested folders are searched
            // too.
            var searchOption = processSubfolders
                ? SearchOption.AllDirectories
                : SearchOption.TopDirectoryOnly;

            var files = fileSystemProvider.EnumerateFilesByExtension(folder,
                                                                     searchOption,
                                                                     FileExtension);
            return LoadSessionSummariesFromFiles(files.Select(x => x.FullName).ToList());
        }
    }
}
