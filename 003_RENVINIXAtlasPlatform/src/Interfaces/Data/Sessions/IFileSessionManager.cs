/*
 * Declares a service over session files: it computes a key from a file path, tests whether a path
 * is a session file, lists summaries for a folder or a set of files, and raises events as
 * configuration is processed or files are indexed or deleted.
 */
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Search;
using SELNEVO.Core;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Threading;

namespace RENVINIX.Atlas.Platform.Interfaces.Data.Sessions
{
    internal interface IFileSessionManager
    {
        event EventHandler<IdentifierEventArgs<SessionKey>> FileSessionConfigurationAvailable;
        event EventHandler<IdentifierEventArgsWithMessage<SessionKey>> FileSessionConfigurationProcessingError;
        event EventHandler<IdentifierEventArgsWithMessage<SessionKey>> FileSessionConfigurationProcessingStep;
        event EventHandler<FileSessionEventArgs> FileSessionDeleted;
        event EventHandler<FileSessionEventArgs> FileSessionIndexed;

        SessionKey ComputeFileSessionKey(string fileSessionPath);
        /// <summary>
        /// The second overload adds a filter expression and a nullable result limit.
        /// </summary>
        IEnumerable<ISessionSummary> GetIndexedFileSessionFolder(string connectionString, string path, bool includeSubdirectories);
        IEnumerable<ISessionSummary> GetIndexedFileSessionFolder(string connectionString, string path, bool includeSubdirectories, Expression expression, int? resultLimit);
        bool IsSessionFile(string path);
        /// <summary>
        /// Both loaders accept a cancellation token and a progress reporter, unlike the
        /// indexed-folder queries.
        /// </summary>
        IEnumerable<ISessionSummary> LoadSessionSummariesForFiles(IEnumerable<string> files, Expression expression, int? resultLimit, CancellationToken token, IProgressSessionProcessingStatusUpdate progress);
        IEnumerable<ISessionSummary> LoadSessionSummariesForPath(string folder, bool includeSubdirectories, Expression expression, int? resultLimit, CancellationToken token, IProgressSessionProcessingStatusUpdate progress);
    }
}
