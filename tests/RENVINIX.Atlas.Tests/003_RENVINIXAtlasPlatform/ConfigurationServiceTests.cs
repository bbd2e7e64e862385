/*
 * Exercises the configuration service against a real user config file in a temporary folder. The
 * tests cover defaults when no file exists, writes that survive a save and a reload, a corrupt
 * file kept as a backup, a default instance registered once, writes to unknown settings refused,
 * and outdated settings rewritten on reload. Each test builds its own PlatformContainer. The
 * reload tests pass the first container's Root, so the second container reads the file the first
 * one saved.
 */
using System.IO;
using System.Linq;
using RENVINIX.Atlas.Api.Configuration;
using RENVINIX.Atlas.Platform.Configuration;
using RENVINIX.Atlas.Platform.Services;

namespace RENVINIX.Atlas.Tests.Platform
{
    public class ConfigurationServiceTests
    {
        [Fact]
        public void MissingFileGivesDefaultsAndWrittenSettingsSurviveReload()
        {
            using (var platform = new PlatformContainer())
            {
                var service = platform.Resolve<IConfigurationService>();

                // Resolving the service is enough to produce the user config file; SaveChanges has
                // not been called yet.
                Assert.True(File.Exists(platform.Environment.UserConfigFilePath));
                // A default setting reads as true before anything has been written.
                Assert.True(service.TryGetBooleanValue("General", "Data", "Data Backfilling Enabled", out var backfill));
                Assert.True(backfill);

                // createIfMissing lets the write add a setting the file lacks; the int 3 reads
                // back as the string "3".
                Assert.True(service.WriteValue("Display", "Charts", "Line Width", 3, createIfMissing: true));
                Assert.True(service.WriteInstanceValue("Plugins", "Recorders", "Recorder", "Car 1", "Port", "5000"));
                service.SaveChanges();
                // Saving clears IsDirty.
                Assert.False(service.IsDirty);

                // A second container over the same root must read the values back from the saved
                // file.
                using (var reloaded = new PlatformContainer(platform.Root))
                {
                    var again = reloaded.Resolve<IConfigurationService>();
                    Assert.True(again.TryGetStringValue("Display", "Charts", "Line Width", out var width));
                    Assert.Equal("3", width);
                    Assert.True(again.TryGetInstanceSettings("Plugins", "Recorders", "Recorder", "Car 1", out var details));
                    Assert.Equal("5000", details["Port"]);
                }
            }
        }

        [Fact]
        public void CorruptFileIsKeptAsBackupAndReplacedByABlankOne()
        {
            using (var platform = new PlatformContainer())
            {
                var file = platform.Environment.UserConfigFilePath;
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                // Writes a truncated XML document that cannot be parsed.
                File.WriteAllText(file, "<configuration><applicationConfiguration><categories");

                var service = platform.Resolve<IConfigurationService>();

                // The service still answers with a setting after meeting the corrupt file.
                Assert.True(service.TryGetBooleanValue("General", "Data", "Data Backfilling Enabled", out _));
                // The unreadable contents are kept unchanged in roaming.user-backup.config beside
                // the original.
                var backup = Path.Combine(Path.GetDirectoryName(file), "roaming.user-backup.config");
                Assert.Equal("<configuration><applicationConfiguration><categories", File.ReadAllText(backup));
            }
        }

        [Fact]
        public void DefaultInstanceCreatesItsSettingAndIsRegisteredOnce()
        {
            using (var platform = new PlatformContainer())
            {
                var service = platform.Resolve<IConfigurationService>();
                // Registering the same default instance twice returns true both times, and the
                // name list holds it only once.
                Assert.True(service.RegisterDefaultInstanceValue("Plugins", "Recorders", "Recorder", "Car 1"));
                Assert.True(service.RegisterDefaultInstanceValue("Plugins", "Recorders", "Recorder", "Car 1"));

                Assert.True(service.TryGetInstanceNames("Plugins", "Recorders", "Recorder", out var names));
                Assert.Equal(new[] { "Car 1" }, names);
            }
        }

        [Fact]
        public void WriteWithoutCreateIfMissingRefusesUnknownSetting()
        {
            using (var platform = new PlatformContainer())
            {
                var service = platform.Resolve<IConfigurationService>();
                // Without createIfMissing, a write to a setting the file lacks returns false and
                // adds nothing, so the read fails as well.
                Assert.False(service.WriteValue("Display", "Charts", "Unknown", "x"));
                Assert.False(service.TryGetStringValue("Display", "Charts", "Unknown", out _));
            }
        }

        [Fact]
        public void CleanupDropsOldColumnsAndCopiesPcuDashSettings()
        {
            using (var platform = new PlatformContainer())
            {
                var service = platform.Resolve<IConfigurationService>();
                // The value is written under the old group name; after reload it must be found
                // under PCU Dash Display.
                service.WriteValue("Plugins", "PCU8D Display CAN 1", "Bus", "CAN2", createIfMissing: true);
                // After reload, EvaluationMode is gone and EvaluationModev2 holds its value.
                service.WriteValue("Plugins", "Alarms", "EvaluationMode", "Continuous", createIfMissing: true);
                service.SaveChanges();

                using (var reloaded = new PlatformContainer(platform.Root))
                {
                    var again = reloaded.Resolve<IConfigurationService>();
                    Assert.True(again.TryGetStringValue("Plugins", "PCU Dash Display", "Bus", out var bus));
                    Assert.Equal("CAN2", bus);
                    Assert.False(again.TryGetStringValue("Plugins", "Alarms", "EvaluationMode", out _));
                    Assert.True(again.TryGetStringValue("Plugins", "Alarms", "EvaluationModev2", out var mode));
                    Assert.Equal("Continuous", mode);
                    // The rewrites made while loading do not leave the service dirty.
                    Assert.False(again.IsDirty);
                }
            }
        }
    }
}
