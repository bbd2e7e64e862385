/*
 * Creates transient data sources: a folder source bound to a path, or a file source that takes no
 * argument at creation.
 */
using RENVINIX.Atlas.Api.Data.DataSource;

namespace RENVINIX.Atlas.Api.Data.Sessions
{
    public interface ITransientDataSourceFactory
    {
        ITransientFolderDataSource CreateTransientFolderDataSource(string path);
        ITransientFilesDataSource CreateTransientFileDataSource();
    }
}
