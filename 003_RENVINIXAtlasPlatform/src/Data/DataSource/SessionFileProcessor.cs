/*
 * Adapts the file session manager to the file-processor interface. Both methods forward every
 * argument unchanged, including the expression, result limit, cancellation token and progress
 * sink. The folder variant calls the manager's path-based loader and passes it the subdirectory
 * flag. No filtering, limiting or error handling happens here.
 */
using System.Collections.Generic;
using System.Threading;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Search;
using RENVINIX.Atlas.Platform.Interfaces.Data.Sessions;

namespace RENVINIX.Atlas.Platform.Data.DataSource
{
    internal class SessionFileProcessor : IFileProcessor
    {
        private readonly IFileSessionManager fileSessionManager;

        public SessionFileProcessor(IFileSessionManager fileSessionManager)
        {
            this.fileSessionManager = fileSessionManager;
        }

        public IEnumerable<ISessionSummary> LoadSessionSummariesForFiles(IEnumerable<string> filePaths, Expression expression,
            int? resultLimit, CancellationToken token, IProgressSessionProcessingStatusUpdate progress)
        {
            return fileSessionManager.LoadSessionSummariesForFiles(filePaths, expression, resultLimit, token, progress);
        }

        public IEnumerable<ISessionSummary> LoadSessionSummariesForFolder(string folderPath, bool includeSubdirectories, 
            Expression expression, int? resultLimit, CancellationToken token, IProgressSessionProcessingStatusUpdate progress)
        {
            return fileSessionManager.LoadSessionSummariesForPath(folderPath, includeSubdirectories, expression, resultLimit, token, progress);
        }
    }
}
