/*
 * Implements the file session manager contract as a thin pass-through: each event subscription and
 * each method call goes straight to the single adapter supplied at construction. Event accessors
 * add and remove handlers on the adapter's own events, so handlers are raised by the adapter and
 * this object never stores them. The methods return the adapter's results as they come, without
 * copying, filtering or caching, and the class keeps no state besides the adapter reference.
 */
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Search;
using RENVINIX.Atlas.Platform.Interfaces.Data.Adapters;
using RENVINIX.Atlas.Platform.Interfaces.Data.Sessions;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Platform.Data.Sessions;

internal sealed class FileSessionManager : IFileSessionManager
{
    private readonly IFileSessionManagerAdapter fileSessionManagerAdapter;

    public FileSessionManager(IFileSessionManagerAdapter fileSessionManagerAdapter)
    {
        this.fileSessionManagerAdapter = fileSessionManagerAdapter;
    }

    /// <summary>
    /// Subscribing here registers the handler directly on the adapter; removing it needs the same
    /// delegate instance, as with any C# event.
    /// </summary>
    public event EventHandler<IdentifierEventArgs<SessionKey>> FileSessionConfigurationAvailable
    {
        add
        {
            fileSessionManagerAdapter.FileSessionConfigurationAvailable += value;
        }

        remove
        {
            fileSessionManagerAdapter.FileSessionConfigurationAvailable -= value;
        }
    }

    /// <summary>
    /// Error and step events carry a message alongside the session key; both forward the same way.
    /// </summary>
    public event EventHandler<IdentifierEventArgsWithMessage<SessionKey>> FileSessionConfigurationProcessingError
    {
        add
        {
            fileSessionManagerAdapter.FileSessionConfigurationProcessingError += value;
        }

        remove
        {
            fileSessionManagerAdapter.FileSessionConfigurationProcessingError -= value;
        }
    }

    public event EventHandler<IdentifierEventArgsWithMessage<SessionKey>> FileSessionConfigurationProcessingStep
    {
        add
        {
            fileSessionManagerAdapter.FileSessionConfigurationProcessingStep += value;
        }

        remove
        {
            fileSessionManagerAdapter.FileSessionConfigurationProcessingStep -= value;
        }
    }

    public event EventHandler<FileSessionEventArgs> FileSessionDeleted
    {
        add
        {
            fileSessionManagerAdapter.FileSessionDeleted += value;
        }

        remove
        {
            fileSessionManagerAdapter.FileSessionDeleted -= value;
        }
    }

    public event EventHandler<FileSessionEventArgs> FileSessionIndexed
    {
        add
        {
            fileSessionManagerAdapter.FileSessionIndexed += value;
        }

        remove
        {
            fileSessionManagerAdapter.FileSessionIndexed -= value;
        }
    }

    /// <summary>
    /// The key is derived entirely by the adapter from the path string given.
    /// </summary>
    public SessionKey ComputeFileSessionKey(string fileSessionPath)
    {
        return fileSessionManagerAdapter.ComputeFileSessionKey(fileSessionPath);
    }

    /// <summary>
    /// Overload without a filter; the one below also passes a search expression and an optional
    /// result limit, with null handed on unchanged.
    /// </summary>
    public IEnumerable<ISessionSummary> GetIndexedFileSessionFolder(string connectionString, string path, bool includeSubdirectories)
    {
        return fileSessionManagerAdapter.GetIndexedFileSessionFolder(connectionString, path, includeSubdirectories);
    }

    public IEnumerable<ISessionSummary> GetIndexedFileSessionFolder(string connectionString, string path, bool includeSubdirectories, Expression expression, int? resultLimit)
    {
        return fileSessionManagerAdapter.GetIndexedFileSessionFolder(connectionString, path, includeSubdirectories, expression, resultLimit);
    }

    public bool IsSessionFile(string path)
    {
        return fileSessionManagerAdapter.IsSessionFile(path);
    }

    /// <summary>
    /// The cancellation token and progress reporter are passed through, so cancelling or observing
    /// progress acts on the adapter's work directly.
    /// </summary>
    public IEnumerable<ISessionSummary> LoadSessionSummariesForFiles(IEnumerable<string> files, Expression expression, int? resultLimit, CancellationToken token, IProgressSessionProcessingStatusUpdate progress)
    {
        return fileSessionManagerAdapter.LoadSessionSummariesForFiles(files, expression, resultLimit, token, progress);
    }

    /// <summary>
    /// Takes a folder rather than a file list; the subdirectory flag decides whether nested folders
    /// are included by the adapter.
    /// </summary>
    public IEnumerable<ISessionSummary> LoadSessionSummariesForPath(string folder, bool includeSubdirectories, Expression expression, int? resultLimit, CancellationToken token, IProgressSessionProcessingStatusUpdate progress)
    {
        return fileSessionManagerAdapter.LoadSessionSummariesForPath(folder, includeSubdirectories, expression, resultLimit, token, progress);
    }
}
