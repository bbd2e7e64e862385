namespace RENVINIX.Atlas.Tests.App;

using System.Diagnostics;
using System.IO;
using System.Reflection;
using NLog;
using NLog.Config;
using NLog.Targets;
using RENVINIX.Atlas.Client;
using RENVINIX.Atlas.Platform.Presentation.Wpf;

public class ClientBootstrapperTests
{
    private static readonly string[] WindowsDesktopAssemblies = { "PresentationFramework", "PresentationCore", "WindowsBase", "System.Xaml" };

    /// <summary>
    /// Run without Initialize stays behind the licence check: the container is built and nothing
    /// is started. WPF does not load here, so the build goes as far as the first module, whose
    /// views derive from WPF types; the rest is followed through the code.
    /// </summary>
    [Fact]
    public void RunRegistersThePlatformAndReachesTheModulesUpToTheFirstWpfType()
    {
        var logs = new MemoryTarget { Layout = "${level} ${message}" };
        var previousConfiguration = LogManager.Configuration;
        var configuration = new LoggingConfiguration();
        configuration.AddRuleForAllLevels(logs);
        LogManager.Configuration = configuration;

        var bootstrapper = new ClientBootstrapper();
        var configured = false;
        bootstrapper.ContainerConfigured += (_, _) => configured = true;

        Exception exception;
        try
        {
            exception = Record.Exception(() => bootstrapper.Run(initialize: false));
        }
        finally
        {
            LogManager.Configuration = previousConfiguration;
        }

        // The platform's registration steps log and swallow their faults: none was logged.
        Assert.DoesNotContain(logs.Logs, line => line.StartsWith("Fatal"));
        Assert.True(configured);

        var missing = Assert.IsType<FileNotFoundException>(exception);
        Assert.Contains(new AssemblyName(missing.FileName).Name, WindowsDesktopAssemblies);
        Assert.Contains(new StackTrace(missing).GetFrames(), frame => frame.GetMethod()?.DeclaringType == typeof(PresentationModule));
    }
}
