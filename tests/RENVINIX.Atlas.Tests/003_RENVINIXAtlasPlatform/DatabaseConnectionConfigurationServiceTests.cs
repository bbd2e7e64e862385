/*
 * Runs the database connection configuration service inside a PlatformContainer with its own
 * temporary root. The first test initialises the service, checks that the connections file now
 * exists, then loads it, adds, renames and removes connections, and saves. The second test checks
 * that updating or removing a connection the service does not hold returns false.
 */
using System.IO;
using System.Linq;
using RENVINIX.Atlas.Api.Configuration;
using RENVINIX.Atlas.Platform.Data.Adapters;

namespace RENVINIX.Atlas.Tests.Platform
{
    public class DatabaseConnectionConfigurationServiceTests
    {
        [Fact]
        public void ConnectionsFileIsCreatedThenEditedAndSaved()
        {
            using (var platform = new PlatformContainer())
            {
                var service = platform.Resolve<IDatabaseConnectionConfigurationService>();
                // Initialize must have written the file before Load is called below.
                service.Initialize();
                var file = Path.Combine(platform.Environment.Atlas9RootPath, @"..\SQL Race", "ConnectionManagerV3.config");
                Assert.True(File.Exists(file));

                service.Load();
                // The freshly created file holds exactly one connection, and it is the SQLite one.
                var cache = Assert.Single(service.DatabaseConnections);
                Assert.True(cache.IsSqlite);

                var first = new DatabaseConnection { ServerName = "localhost", DatabaseName = "Race1", FriendlyName = "One", RootPath = platform.Root };
                // The second connection uses a database-stored root path instead of a RootPath.
                var second = new DatabaseConnection { ServerName = "localhost", DatabaseName = "Race2", FriendlyName = "Two", IsDatabaseStoredRootPath = true };
                Assert.True(service.AddConnection(first));
                Assert.True(service.AddConnection(second));
                var renamed = new DatabaseConnection { ServerName = "localhost", DatabaseName = "Race1", FriendlyName = "One renamed", RootPath = platform.Root };
                // The replacement goes first and the connection being replaced second.
                Assert.True(service.UpdateConnection(renamed, first));
                Assert.True(service.RemoveConnection(second));
                // The SQLite entry is removed too, yet one is expected to be listed again after
                // Save.
                Assert.True(service.RemoveConnection(cache));
                Assert.True(service.Save());

                // Only non-SQLite entries are counted, which leaves just the renamed connection
                // with its root path kept.
                var saved = service.DatabaseConnections.Where(x => !x.IsSqlite).ToList();
                var connection = Assert.Single(saved);
                Assert.Equal("One renamed", connection.FriendlyName);
                Assert.Equal(platform.Root, connection.RootPath);
                Assert.Contains(service.DatabaseConnections, x => x.IsSqlite);
            }
        }

        [Fact]
        public void UpdateOfUnknownConnectionFails()
        {
            using (var platform = new PlatformContainer())
            {
                var service = platform.Resolve<IDatabaseConnectionConfigurationService>();
                var unknown = new DatabaseConnection { ServerName = "localhost", DatabaseName = "None", FriendlyName = "None" };
                // The same unknown object is passed as both the replacement and the original.
                Assert.False(service.UpdateConnection(unknown, unknown));
                Assert.False(service.RemoveConnection(unknown));
            }
        }
    }
}
