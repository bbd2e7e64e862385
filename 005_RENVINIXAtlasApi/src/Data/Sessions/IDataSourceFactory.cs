/*
 * Factory contract that builds each kind of data source: database and service sources from their
 * connection settings, folder sources from a name, path and two processing flags, and transient
 * folder or file sources.
 */
using RENVINIX.Atlas.Api.Configuration;
using RENVINIX.Atlas.Api.Data.DataSource;

namespace RENVINIX.Atlas.Api.Data.Sessions
{
	public interface IDataSourceFactory
	{
		IDatabaseDataSource CreateDatabaseDataSource(IDatabaseConnection databaseConnection);
		IFolderDataSource CreateFolderDataSource(string name, string path, bool processAssociates, bool processSubfolders);
		ITransientFolderDataSource CreateTransientFolderDataSource(string path);
		ITransientFilesDataSource CreateTransientFileDataSource();
		IServiceDataSource CreateServiceDataSource(IServiceConnection serviceConnection);
	}
}
