/*
 * A transient files source with settable FilePaths, and a transient folder source that adds a
 * nullable file count.
 */
using System.Collections.Generic;

namespace RENVINIX.Atlas.Api.Data.DataSource
{
    public interface ITransientFilesDataSource : IDataSource
    {
        List<string> FilePaths { get; set; }
    }

    public interface ITransientFolderDataSource : IFolderDataSource, IDataSource
    {
        int? GetNumberOfFiles();
    }
}
