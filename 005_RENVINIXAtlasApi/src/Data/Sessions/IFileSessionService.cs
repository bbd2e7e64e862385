/*
 * Contract for finding session summaries among files on disk: it reads an existing index for a
 * folder, or loads summaries straight from a list of files or a folder. Its events tell listeners
 * when a session's configuration becomes available, hits a processing step or fails, and when a
 * file session is indexed or deleted.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using RENVINIX.Atlas.Api.Search;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Api.Data.Sessions
{
	public interface IFileSessionService
	{
		event EventHandler<IdentifierEventArgs<SessionKey>> FileSessionConfigurationAvailable;
		event EventHandler<IdentifierEventArgsWithMessage<SessionKey>> FileSessionConfigurationProcessingError;
		event EventHandler<IdentifierEventArgsWithMessage<SessionKey>> FileSessionConfigurationProcessingStep;
		event EventHandler<FileSessionEventArgs> FileSessionDeleted;
		event EventHandler<FileSessionEventArgs> FileSessionIndexed;
		IEnumerable<ISessionSummary> GetIndexedFileSessionFolder(string connectionString, string path, bool includeSubdirectories);
		/// <summary>
		/// Same folder query as the shorter overload, narrowed by a search expression; resultLimit
		/// is nullable, so a caller may pass no limit at all.
		/// </summary>
		IEnumerable<ISessionSummary> GetIndexedFileSessionFolder(string connectionString, string path, bool includeSubdirectories, Expression expression, int? resultLimit);
		IEnumerable<string> GetSessionFiles(IEnumerable<string> filePaths);
		/// <summary>
		/// Both loaders take a cancellation token and a progress reporter, so a long scan can be
		/// stopped and can report how many files it has processed out of the total.
		/// </summary>
		IEnumerable<ISessionSummary> LoadSessionSummariesForFiles(IEnumerable<string> files, Expression expression, int? resultLimit, CancellationToken token, IProgressSessionProcessingStatusUpdate progress);
		IEnumerable<ISessionSummary> LoadSessionSummariesForFolder(string folderPath, bool includeSubdirectories, Expression expression, int? resultLimit, CancellationToken token, IProgressSessionProcessingStatusUpdate progress);
	}
}
