/*
 * Contract for loading session summaries from files that carry the processor's file extension,
 * either from a given list of paths or by scanning a folder, optionally including its subfolders.
 */
namespace RENVINIX.Atlas.Platform.Data.DataSource
{
    using System.Collections.Generic;
    using Api.Data.Sessions;

    internal interface ISsn2FileProcessor
    {
        string FileExtension { get; }

        IList<ISessionSummary> LoadSessionSummariesFromFiles(IList<string> files);

        IList<ISessionSummary> LoadSessionSummariesFromFolder(string folder,
                                                              bool   processSubfolders);
    }
}
