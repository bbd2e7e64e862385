/*
 * Passes root path reads and writes to the domain library's database root path service. That
 * service is created on first use and then reused by this instance.
 */
using System;
using MESL.SqlRace.Domain.Services;

namespace RENVINIX.Atlas.Platform
{
    internal sealed class RootPathServiceAdapter : IRootPathServiceAdapter
    {
        private readonly Lazy<IRootPathService> rootPathService = new Lazy<IRootPathService>(CreateRootPathService);

        public bool AddUpdateRootPathSetting(string connectionString, string rootPath)
        {
            return this.rootPathService.Value.AddUpdateRootPathSetting(connectionString, rootPath);
        }

        public string GetRootPathStoredInDb(string connectionString)
        {
            return this.rootPathService.Value.GetRootPathStoredInDb(connectionString);
        }

        /// <summary>
        /// This method is static because a field initializer cannot refer to instance members. The
        /// default mode of Lazy runs it at most once, even when the first calls arrive at the same
        /// time.
        /// </summary>
        private static IRootPathService CreateRootPathService()
        {
            return DbRootPathService.CreateRootPathService();
        }
    }
}
