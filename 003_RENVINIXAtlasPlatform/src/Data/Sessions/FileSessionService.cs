/*
 * Serves file session requests by combining two collaborators: the file session manager handles
 * events, indexed-folder lookups and session-file checks, while a set of file processors loads
 * session summaries. Event subscriptions are relayed to the manager, so handlers end up wherever
 * the manager registers them. The load methods ask every processor in turn and merge their results
 * into one new list, and the session-file filter also builds its result eagerly. An empty
 * processor set makes both load methods return an empty list.
 */
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Search;
using RENVINIX.Atlas.Platform.Data.DataSource;
using RENVINIX.Atlas.Platform.Interfaces.Data.Sessions;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Platform.Data.Sessions;

internal sealed class FileSessionService : IFileSessionService
{
    /// <summary>
    /// Enumerated on each load call; its enumeration order decides the order of the merged results.
    /// </summary>
    private readonly IEnumerable<IFileProcessor> fileProcessors;

    private readonly IFileSessionManager fileSessionManager;

    public FileSessionService(IFileSessionManager fileSessionManager, IEnumerable<IFileProcessor> fileProcessors)
    {
        this.fileSessionManager = fileSessionManager;
        this.fileProcessors = fileProcessors;
    }

    public event EventHandler<IdentifierEventArgs<SessionKey>> FileSessionConfigurationAvailable
    {
        add
        {
            fileSessionManager.FileSessionConfigurationAvailable += value;
        }

        remove
        {
            fileSessionManager.FileSessionConfigurationAvailable -= value;
        }
    }

    public event EventHandler<IdentifierEventArgsWithMessage<SessionKey>> FileSessionConfigurationProcessingError
    {
        add
        {
            fileSessionManager.FileSessionConfigurationProcessingError += value;
        }

        remove
        {
            fileSessionManager.FileSessionConfigurationProcessingError -= value;
        }
    }

    public event EventHandler<IdentifierEventArgsWithMessage<SessionKey>> FileSessionConfigurationProcessingStep
    {
        add
        {
            fileSessionManager.FileSessionConfigurationProcessingStep += value;
        }

        remove
        {
            fileSessionManager.FileSessionConfigurationProcessingStep -= value;
        }
    }

    public event EventHandler<FileSessionEventArgs> FileSessionDeleted
    {
        add
        {
            fileSessionManager.FileSessionDeleted += value;
        }

        remove
        {
            fileSessionManager.FileSessionDeleted -= value;
        }
    }

    public event EventHandler<FileSessionEventArgs> FileSessionIndexed
    {
        add
        {
            fileSessionManager.FileSessionIndexed += value;
        }

        remove
        {
            fileSessionManager.FileSessionIndexed -= value;
        }
    }

    public IEnumerable<ISessionSummary> GetIndexedFileSessionFolder(string connectionString, string path, bool includeSubdirectories)
    {
        return fileSessionManager.GetIndexedFileSessionFolder(connectionString, path, includeSubdirectories);
    }

    public IEnumerable<ISessionSummary> GetIndexedFileSessionFolder(string connectionString, string path, bool includeSubdirectories, Expression expression, int? resultLimit)
    {
        return fileSessionManager.GetIndexedFileSessionFolder(connectionString, path, includeSubdirectories, expression, resultLimit);
    }

    /// <summary>
    /// Builds the list eagerly and keeps input order and duplicates; for example, paths a, b, a
    /// where only a is a session file yield a, a.
    /// </summary>
    public IEnumerable<string> GetSessionFiles(IEnumerable<string> filePaths)
    {
        List<string> files = new();
        foreach (string filePath in filePaths)
        {
            if (fileSessionManager.IsSessionFile(filePath))
            {
                files.Add(filePath);
            }
        }

        return files;
    }

    /// <summary>
    /// Each processor gets the same files sequence and the same result limit, so the merged list
    /// can exceed the limit: two processors returning 10 summaries each under a limit of 10 give
    /// 20. No duplicates are removed across processors.
    /// </summary>
    public IEnumerable<ISessionSummary> LoadSessionSummariesForFiles(IEnumerable<string> files, Expression expression, int? resultLimit, CancellationToken token, IProgressSessionProcessingStatusUpdate progress)
    {
        List<ISessionSummary> sessions = new();
        foreach (IFileProcessor fileProcessor in fileProcessors)
        {
            sessions.AddRange(fileProcessor.LoadSessionSummariesForFiles(files, expression, resultLimit, token, progress));
        }

        return sessions;
    }

    /// <summary>
    /// Works like the file-list version: the same folder, flag, limit, token and progress go to
    /// every processor, and their results are concatenated in processor order.
    /// </summary>
    public IEnumerable<ISessionSummary> LoadSessionSummariesForFolder(string folderPath, bool includeSubdirectories, Expression expression, int? resultLimit, CancellationToken token, IProgressSessionProcessingStatusUpdate progress)
    {
        List<ISessionSummary> sessions = new();
        foreach (IFileProcessor fileProcessor in fileProcessors)
        {
            sessions.AddRange(fileProcessor.LoadSessionSummariesForFolder(folderPath, includeSubdirectories, expression, resultLimit, token, progress));
        }

        return sessions;
    }
}
