using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Search;
using SELNEVO.Core;
using MESL.SqlRace.Domain;
using System;
using System.Collections.Generic;
using System.Threading;
using ISessionSummary = RENVINIX.Atlas.Api.Data.Sessions.ISessionSummary;

namespace RENVINIX.Atlas.Platform.Interfaces.Data.Adapters
{
    /// <summary>
    /// Adapter to the SqlRace FileSessionManager.
    /// </summary>
    interface IFileSessionManagerAdapter
    {
        #region Properties
        /// <summary>
        /// Raised when a file session is deleted.
        /// </summary>
        event EventHandler<FileSessionEventArgs> FileSessionDeleted;
        /// <summary>
        /// Event raised when a file session summary is updated.
        /// Example: for files sessions with an INI, the file INI file is processed afer the original session and then an update event trigger (if your Associates are setup correctly).
        /// </summary>
        event EventHandler<FileSessionEventArgs> FileSessionIndexed;
        /// <summary>
        /// Event raised when a file session summary is updated from an INI.
        /// </summary>
        event EventHandler<IdentifierEventArgs<SessionKey>> FileSessionConfigurationAvailable;
        /// <summary>
        /// Event raised when a file session INI file fails to process.
        /// </summary>
        event EventHandler<IdentifierEventArgsWithMessage<SessionKey>> FileSessionConfigurationProcessingError;
        /// <summary>
        /// Reports each step of INI processing for a session, with a message.
        /// </summary>
        event EventHandler<IdentifierEventArgsWithMessage<SessionKey>> FileSessionConfigurationProcessingStep;
        /// <summary>
        /// Whether FileSessionManager has been initialised.
        /// </summary>
        bool IsInitialised { set; get; }
        #endregion

        /// <summary>
        /// Works out the session key from the file path.
        /// </summary>
        SessionKey ComputeFileSessionKey(string fileSessionPath);

        /// <summary>
        /// Without an expression and result limit this returns every indexed session in the folder;
        /// the overload below filters by expression and caps the count.
        /// </summary>
        IEnumerable<ISessionSummary> GetIndexedFileSessionFolder(string connectionString, string path, bool includeSubdirectories);
        IEnumerable<ISessionSummary> GetIndexedFileSessionFolder(string connectionString, string path, bool includeSubdirectories, Expression expression, int? resultLimit);

        /// <summary>
        /// Initialise the FileSessionManager.
        /// </summary>
        void InitialiseFileSessionManager();

        /// <summary>
        /// Identifies if this file is a session file.
        /// </summary>
        /// <param name="path"></param>
        /// <returns>True if the file is a session file</returns>
        bool IsSessionFile(string path);

        /// <summary>
        /// Retrieve the session given the session file path.
        /// </summary>
        /// <param name="fileSession"></param>
        /// <returns> Client session</returns>
        IClientSession Load(string fileSession, IEnumerable<string> associatesToLoad = null);

        /// <summary>
        /// <para>Parallelised operation to load the summaries for multiple file sessions.</para>
        /// </summary>
        /// <param name="files"></param>
        /// <param name="expression"></param>
        /// <param name="resultLimit"></param>
        /// <param name="token"></param>
        /// <param name="progress"></param>
        /// <returns></returns>
        IEnumerable<ISessionSummary> LoadSessionSummariesForFiles(IEnumerable<string> files, Expression expression, int? resultLimit, CancellationToken token, IProgressSessionProcessingStatusUpdate progress);

        /// <summary>
        /// <para>Parallelised operation to load the summaries for multiple file sessions, located within the given folder.</para>
        /// </summary>
        /// <param name="folderPath"></param>
        /// <param name="includeSubdirectories"></param>
        /// <param name="expression"></param>
        /// <param name="resultLimit"></param>
        /// <param name="token"></param>
        /// <param name="progress"></param>
        /// <returns></returns>
        IEnumerable<ISessionSummary> LoadSessionSummariesForPath(string folderPath, bool includeSubdirectories, Expression expression, int? resultLimit, CancellationToken token, IProgressSessionProcessingStatusUpdate progress);
    }
}
