/*
 * Passes requests for transient file and folder data sources straight to the wrapped data source
 * factory and adds nothing of its own. The folder path is handed on unchanged, and the file data
 * source is returned without any paths set here.
 */
using RENVINIX.Atlas.Api.Data.DataSource;
using RENVINIX.Atlas.Api.Data.Sessions;

namespace RENVINIX.Atlas.Platform.Data.Sessions
{
    internal class TransientDataSourceFactory : ITransientDataSourceFactory
    {
        private readonly IDataSourceFactory dataSourceFactory;

        public TransientDataSourceFactory(IDataSourceFactory dataSourceFactory)
        {
            this.dataSourceFactory = dataSourceFactory;
        }

        public ITransientFilesDataSource CreateTransientFileDataSource()
        {
            return this.dataSourceFactory.CreateTransientFileDataSource();
        }

        public ITransientFolderDataSource CreateTransientFolderDataSource(string path)
        {
            return this.dataSourceFactory.CreateTransientFolderDataSource(path);
        }
    }
}
