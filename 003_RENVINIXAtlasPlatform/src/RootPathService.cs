/*
 * Implements the root path service by passing both calls unchanged to an injected adapter, keyed
 * by a database connection string.
 */
using RENVINIX.Atlas.Api.Configuration;

namespace RENVINIX.Atlas.Platform
{
    internal sealed class RootPathService : IRootPathService
    {
        private readonly IRootPathServiceAdapter rootPathServiceAdapter;

        public RootPathService(IRootPathServiceAdapter rootPathServiceAdapter)
        {
            this.rootPathServiceAdapter = rootPathServiceAdapter;
        }

        public bool AddUpdateRootPathSetting(string connectionString, string rootPath)
        {
            // Returns whatever success flag the adapter reports.
            return rootPathServiceAdapter.AddUpdateRootPathSetting(connectionString, rootPath);

        }

        public string GetRootPathStoredInDb(string connectionString)
        {
            return rootPathServiceAdapter.GetRootPathStoredInDb(connectionString);
        }
    }
}
