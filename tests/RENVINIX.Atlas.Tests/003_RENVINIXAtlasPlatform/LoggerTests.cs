namespace RENVINIX.Atlas.Tests.Platform;

using NLog;
using NLog.Config;
using Logger = RENVINIX.Atlas.Platform.Diagnostics.Logger;

public class LoggerTests
{
    /// <summary>
    /// The program's log configuration (app/NLog.config, beside the program) writes to the folder
    /// that the platform sets from the user's log folder setting.
    /// </summary>
    [Fact]
    public void TheProgramsLogGoesToTheFolderTheSettingNames()
    {
        var previous = LogManager.Configuration;
        var folder = Directory.CreateTempSubdirectory("atlas-log-").FullName;
        LogManager.Configuration = new XmlLoggingConfiguration(Path.Combine(AppContext.BaseDirectory, "NLog.config"));
        try
        {
            var logger = new Logger(nameof(LoggerTests));
            Assert.True(logger.SetFileTarget(folder));
            logger.Information("written through NLog");
            LogManager.Flush();

            Assert.Contains("written through NLog", File.ReadAllText(Path.Combine(folder, "ATLAS.log")));
        }
        finally
        {
            LogManager.Configuration = previous;
            Directory.Delete(folder, true);
        }
    }
}
