namespace RENVINIX.Atlas.Tests.App;

using System.IO;
using Autofac;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Configuration;
using RENVINIX.Atlas.Platform.Properties;
using RENVINIX.Atlas.Tests.Api;
using RENVINIX.Atlas.Tests.Platform;

public class ProgramSettingsFileTests
{
    /// <summary>
    /// The program's settings file (app/App.config, built as RENVINIX.Atlas.Client.dll.config and
    /// copied here with the app project) merged with a fresh user file gives the log folder that
    /// FolderInitialiser and TracerInitialiser read. Under the test host the program folder's file
    /// is named after the host, so the environment is pointed at the program's file.
    /// </summary>
    [Fact]
    public void ProgramSettingsFileGivesTheLogFolderOnAFreshProfile()
    {
        var programFile = Path.Combine(AppContext.BaseDirectory, "RENVINIX.Atlas.Client.dll.config");
        using var platform = new PlatformContainer(builder => builder.RegisterDecorator<IAtlasEnvironmentInfoProvider>((_, _, environment) =>
            Fake<IAtlasEnvironmentInfoProvider>.Create()
                .Answer(nameof(environment.UserConfigFolderPath), environment.UserConfigFolderPath)
                .Answer(nameof(environment.UserConfigFilePath), environment.UserConfigFilePath)
                .Answer(nameof(environment.ExeConfigurationFilePath), programFile)
                .Object));

        var service = platform.Resolve<IConfigurationService>();

        Assert.True(File.Exists(platform.Environment.UserConfigFilePath));
        Assert.True(service.TryGetStringValue(PlatformResources.ConfigurationDiagnostics, PlatformResources.ConfigurationLogging,
            PlatformResources.ConfigurationLogFolderPath, out var logFolder));
        Assert.Equal("Logs", logFolder);
    }
}
