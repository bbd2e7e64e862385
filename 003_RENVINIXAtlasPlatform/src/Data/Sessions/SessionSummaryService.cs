/*
 * Finds the summary of a session associated with a given one. For the Session type, it asks the
 * session manager adapter for an already loaded summary, first under the parent's connection
 * string and then under one rewritten with the associate's group and version. For the FileSession
 * type, it builds the associate's file path next to the parent file and reads it through a new
 * transient file data source, picking the summary with the requested key. Any other session type
 * throws NotSupportedException.
 */
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Data.DataSource;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Platform.Interfaces.Data.Adapters;
using SELNEVO.Core;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ILogger = RENVINIX.Atlas.Api.Core.Diagnostics.ILogger;
using IFileSystemProvider = RENVINIX.Atlas.Api.IFileSystemProvider;

namespace RENVINIX.Atlas.Platform.Data.Sessions
{
    internal class SessionSummaryService : ISessionSummaryService
    {
        private readonly IFileSystemProvider fileSystemProvider;
        private readonly ISessionManagerAdapter sessionManagerAdapter;
        private readonly ITransientDataSourceFactory transientDataSourceFactory;
        private readonly ILogger logger;

        private readonly IProgressSessionProcessingStatusUpdateFactory progressSessionProcessingStatusUpdateFactory;

        public SessionSummaryService(ISessionManagerAdapter sessionManagerAdapter, ITransientDataSourceFactory dataSourceFactory, 
            IProgressSessionProcessingStatusUpdateFactory progressSessionProcessingStatusUpdateFactory, IFileSystemProvider fileSystemProvider, ILogger logger)
        {
            this.sessionManagerAdapter = sessionManagerAdapter;
            this.transientDataSourceFactory = dataSourceFactory;
            this.progressSessionProcessingStatusUpdateFactory = progressSessionProcessingStatusUpdateFactory;
            this.fileSystemProvider = fileSystemProvider;
            this.logger = logger;
        }

        /// <summary>
        /// Returns null when neither route finds a match.
        /// </summary>
        public async Task<ISessionSummary> GetAssociatedSessionSummaryAsync(ISessionSummary sessionSummary, IExtendedAssociateDetail associateDetail, SessionKey associate)
        {
            ISessionSummary associatedSessionSummary;

            switch (sessionSummary.SessionType)
            {
                case "Session":
                    // for session in containers, the actual session is the same but the set number which is part of the connection string will be different (E.g. Session.<setnumber>)
                    if (this.TryGetSessionSummaryFromPreviouslyLoaded(associate, sessionSummary.ConnectionString, out associatedSessionSummary))
                    {
                        return associatedSessionSummary;
                    }
                    break;
                case "FileSession":
                    var parentDirectory = this.fileSystemProvider.GetDirectoryName(sessionSummary.FileSessionPath);
                    var parentFilename = this.fileSystemProvider.GetFileNameWithoutExtension(sessionSummary.FileSessionPath);

                    // The version is padded to three digits. If the provider yields directory dir
                    // and name run1, then group G, version 7 and name N give the path
                    // dir\run1.G.007.N.
                    var versionPadding = associateDetail.Version.ToString("D3");
                    var versionExtension = $".{associateDetail.AssociatedGroup}.{versionPadding}.{associateDetail.AssociatedName}";
                    var associatedFileName = $"{parentFilename}{versionExtension}";
                    var associatedFilePath = Path.Combine(parentDirectory, associatedFileName);
                    associatedSessionSummary = await this.GetFileSessionSummary(associatedFilePath, associate);
                    
                    return associatedSessionSummary;
                default:
                    // Any other type, including a null one, ends here.
                    throw new System.NotSupportedException("The session type '" + sessionSummary.SessionType + "' is not supported.");
            }

            // Reached only when the plain lookup failed. With group G and version 7, x.ssn2;
            // becomes x.G.007.ssn2;, and every .ssn2; occurrence in the string is rewritten.
            var fileExtensionToBeReplaced = $".{associateDetail.AssociatedGroup}.{associateDetail.Version:D3}.ssn2;";
            var associatedConnectionString = sessionSummary.ConnectionString.Replace(@".ssn2;", fileExtensionToBeReplaced);

            return this.TryGetSessionSummaryFromPreviouslyLoaded(associate, associatedConnectionString, out associatedSessionSummary) ? associatedSessionSummary : null;
        }

        /// <summary>
        /// Builds a new SessionSummary from any adapter the session manager finds for this key and
        /// connection string.
        /// </summary>
        private bool TryGetSessionSummaryFromPreviouslyLoaded(SessionKey sessionKey, string connectionString, out ISessionSummary sessionSummary)
        {
            sessionSummary = null;
            var sessionSummaryAdapter = this.sessionManagerAdapter.FindSummaryBy(sessionKey, connectionString);
            if (sessionSummaryAdapter == null)
            {
                return false;
            }
            sessionSummary = new SessionSummary(sessionSummaryAdapter);
            return true;
        }

        /// <summary>
        /// Returns null when the data source could not be made or none of its summaries has the
        /// requested key. Errors while reading the summaries are not caught here.
        /// </summary>
        private async Task<ISessionSummary> GetFileSessionSummary(string filePath, SessionKey key)
        {
            var files = new List<string> { filePath };
            var dataSource = this.GetTransientFilesDataSource(files);
            if (dataSource != null)
            {
                // A fresh progress channel is created for each read.
                var updateChannel = progressSessionProcessingStatusUpdateFactory.Create();
                var summaries = await dataSource.GetSessionSummariesAsync(null, default, updateChannel);

                return summaries.FirstOrDefault(x => x.Key == key);
            }

            return null;
        }

        /// <summary>
        /// Failures while creating the data source or setting its paths are logged and turned into
        /// a null result.
        /// </summary>
        private ITransientFilesDataSource GetTransientFilesDataSource(List<string> filePaths)
        {
            try
            {
                var dataSource = this.transientDataSourceFactory.CreateTransientFileDataSource();
                dataSource.FilePaths = filePaths;

                return dataSource;
            }
            catch (System.Exception e)
            {
                this.logger.Error("Unable to create TransientFilesDataSource", e);
            }

            return null;
        }
    }
}
