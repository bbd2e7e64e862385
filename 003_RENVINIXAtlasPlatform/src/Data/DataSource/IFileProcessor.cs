/*
 * Loads session summaries from a list of file paths, or from a folder with or without its
 * subfolders. Both calls take a filter expression, an optional result limit, a cancellation token
 * and a progress reporter.
 */
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Search;

namespace RENVINIX.Atlas.Platform.Data.DataSource;

public interface IFileProcessor
{
    IEnumerable<ISessionSummary> LoadSessionSummariesForFiles(IEnumerable<string> filePaths, Expression expression,
        int? resultLimit, CancellationToken token, IProgressSessionProcessingStatusUpdate progress);

    IEnumerable<ISessionSummary> LoadSessionSummariesForFolder(string folderPath,
        bool includeSubdirectories, Expression expression, int? resultLimit,
        CancellationToken token, IProgressSessionProcessingStatusUpdate progress);
}
