/*
 * Reads and updates a root path setting held for a connection string.
 */
namespace RENVINIX.Atlas.Api.Configuration
{
  public interface IRootPathService
  {
    bool AddUpdateRootPathSetting(string connectionString, string rootPath);
    string GetRootPathStoredInDb(string connectionString);
  }
}
