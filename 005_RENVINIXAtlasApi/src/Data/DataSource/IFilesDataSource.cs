/*
 * A data source holding a settable, mutable list of file paths.
 */
using System.Collections.Generic;

namespace RENVINIX.Atlas.Api.Data.DataSource
{
    public interface IFilesDataSource : IDataSource
    {
        List<string> FilePaths { get; set; }
    }
}
