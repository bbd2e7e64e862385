/*
 * Checks that the platform's session-data settings services write to and read back from the
 * session data library. It covers application and RDA settings, a root path stored under a
 * connection string, and the distance-mode mapping. Each service is registered beside its adapter
 * in one container. The environment variable is set inside the using block, before any service is
 * resolved, so the library's settings file sits in the container's root folder.
 */
using System;
using System.IO;
using RENVINIX.Atlas.Api.Configuration;
using RENVINIX.Atlas.Api.Core.Autofac;
using RENVINIX.Atlas.Platform;
using RENVINIX.Atlas.Platform.Configuration;
using RENVINIX.Atlas.Platform.Configuration.Adapters;
using RENVINIX.Atlas.Platform.Interfaces.Configuration;

namespace RENVINIX.Atlas.Tests.Platform
{
    public class SessionDataSettingsTests
    {
        [Fact]
        public void LibrarySettingsRootPathAndDistanceModeGoToTheSessionDataLibrary()
        {
            using (var platform = new PlatformContainer(b =>
            {
                b.RegisterSingleInstance<SqlRaceConfigurationService, ISqlRaceConfigurationService>();
                b.RegisterSingleInstance<RootPathServiceAdapter, IRootPathServiceAdapter>();
                b.RegisterSingleInstance<RootPathService, IRootPathService>();
                b.RegisterSingleInstance<DistanceModeSettingServiceAdapter, IDistanceModeSettingServiceAdapter>();
                b.RegisterSingleInstance<DistanceModeConfigurationService, IDistanceModeConfigurationService>();
            }))
            {
                // The library keeps its settings in the file this variable names.
                Environment.SetEnvironmentVariable("SESSION_DATA_SETTINGS", Path.Combine(platform.Root, "settings.db"));

                var settings = platform.Resolve<ISqlRaceConfigurationService>();
                settings.CreateOrUpdateApplicationSetting("MaxSessions", 12);
                settings.CreateOrUpdateRDASetting("Server", "localhost");
                // TryGet hands back the typed value through its out parameter: the int 12 written
                // above is read back as 12.
                Assert.True(settings.TryGetApplicationSetting("MaxSessions", out int maxSessions));
                Assert.Equal(12, maxSessions);
                Assert.True(settings.TryGetRDASetting("Server", out string server));
                Assert.Equal("localhost", server);
                // The key "Server" was written as an RDA setting and is not found as an
                // application setting, so the two kinds of setting keep separate names.
                Assert.False(settings.TryGetApplicationSetting("Server", out string _));

                var store = Path.Combine(platform.Root, "Sessions.sqlite");
                var connectionString = $"DbEngine=SQLite;Data Source={store};PRAGMA journal_mode=WAL;";
                var rootPaths = platform.Resolve<IRootPathService>();
                // AddUpdateRootPathSetting reports success as true.
                Assert.True(rootPaths.AddUpdateRootPathSetting(connectionString, platform.Root));
                Assert.Equal(platform.Root, rootPaths.GetRootPathStoredInDb(connectionString));

                var distance = platform.Resolve<IDistanceModeConfigurationService>();
                distance.UpdateDistanceModeMapping("sLap:Chassis");
                // A mapping of only whitespace is refused with ArgumentException, while
                // "sLap:Chassis" above is accepted without error.
                Assert.Throws<ArgumentException>(() => distance.UpdateDistanceModeMapping(" "));
            }
        }
    }
}
