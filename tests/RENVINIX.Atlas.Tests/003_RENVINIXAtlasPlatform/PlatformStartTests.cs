namespace RENVINIX.Atlas.Tests.Platform;

using Autofac;
using NLog;
using NLog.Config;
using NLog.Targets;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.AxisMapping;
using RENVINIX.Atlas.Api.Configuration;
using RENVINIX.Atlas.Api.Initialisation;
using RENVINIX.Atlas.Api.Plugins;
using RENVINIX.Atlas.Api.Presentation.Configuration;
using RENVINIX.Atlas.Api.Presentation.Displays;
using RENVINIX.Atlas.Api.Presentation.Workbooks;
using RENVINIX.Atlas.Platform;
using RENVINIX.Atlas.Platform.Diagnostics.AppInsights;
using RENVINIX.Atlas.Platform.Interfaces.Diagnostics;
using RENVINIX.Atlas.Tests.Api;
using RENVINIX.Atlas.Tests.Plugin;

/// <summary>
/// The platform's own start (a new Bootstrapper per test, with a fake telemetry client: the program
/// allows one real one a process) over a temporary user folder. The search for plugins covers the
/// folder of the running program, where RENVINIX.Atlas.Tests.plugin.dll is built.
/// </summary>
public class PlatformStartTests
{
    /// <summary>
    /// The licence server refuses, which the session-data step reports as a non-fatal error, so
    /// start-up runs every step to the end.
    /// </summary>
    [Fact]
    public void RunStartsThePlatformThroughTheControllerAndJoinsThePluginBesideTheProgram()
    {
        var folder = Directory.CreateTempSubdirectory("atlas-start-").FullName;
        var environment = new AtlasEnvironmentInfoProvider(folder);
        // The log folder is a user setting; the folder initialiser creates it.
        using (var user = new PlatformContainer(folder))
        {
            var settings = user.Resolve<IConfigurationService>();
            settings.WriteValue("Diagnostics", "Logging", "Log Folder Path", Path.Combine(folder, "Logs"), createIfMissing: true);
            settings.SaveChanges();
        }

        var bootstrapper = new TestBootstrapper(environment);
        bootstrapper.Run();

        Assert.True(bootstrapper.Completed);
        Assert.True(Directory.Exists(environment.WorkbooksFolderPath));
        Assert.True(Directory.Exists(Path.Combine(folder, "Logs")));
        var group = Assert.Single(bootstrapper.Services.Resolve<IAtlasPluginManager>().GetAllPluginGroups());
        Assert.Equal("ATLAS", group.Name);
        Assert.IsType<TestPlugin>(Assert.Single(group.AtlasPlugins));
        // The tracer initialiser pointed the process's trace output into the user folder.
        RENVINIX.Atlas.Diagnostics.Tracer.TracerManager.Instance.TracingPath = null;
        Directory.Delete(folder, true);
    }

    [Fact]
    public void PluginFilesThatDoNotLoadOrAreExcludedAreSkipped()
    {
        var unloadable = Path.Combine(AppContext.BaseDirectory, "unloadable-plugin.dll");
        var excluded = Path.Combine(AppContext.BaseDirectory, "pwrshplugin.dll");
        File.WriteAllText(unloadable, "not an assembly");
        File.WriteAllText(excluded, "not an assembly");
        var logs = new MemoryTarget { Layout = "${level} ${message}" };
        var previousConfiguration = LogManager.Configuration;
        var configuration = new LoggingConfiguration();
        configuration.AddRuleForAllLevels(logs);
        LogManager.Configuration = configuration;
        var folder = Directory.CreateTempSubdirectory("atlas-start-").FullName;
        var bootstrapper = new TestBootstrapper(new AtlasEnvironmentInfoProvider(folder));
        try
        {
            bootstrapper.Run(false);
        }
        finally
        {
            LogManager.Configuration = previousConfiguration;
            File.Delete(unloadable);
            File.Delete(excluded);
            Directory.Delete(folder, true);
        }

        Assert.Contains(logs.Logs, line => line.StartsWith("Error Exception when loading plugin " + unloadable));
        Assert.DoesNotContain(logs.Logs, line => line.Contains("pwrshplugin"));
        Assert.IsType<TestPlugin>(Assert.Single(bootstrapper.Services.Resolve<IEnumerable<IAtlasPlugin>>()));
    }

    /// <summary>
    /// The program's exit disposes its container: the actions registered for shutdown (telemetry
    /// flush, metrics stop, panners) run then, once.
    /// </summary>
    [Fact]
    public void DisposingTheContainerRunsTheShutdownActionsOnce()
    {
        var folder = Directory.CreateTempSubdirectory("atlas-start-").FullName;
        var bootstrapper = new TestBootstrapper(new AtlasEnvironmentInfoProvider(folder));
        bootstrapper.Run(false);
        var runs = 0;
        bootstrapper.Services.Resolve<IShutdownProcessRegistry>().Register(Guid.NewGuid(), () => runs++);

        bootstrapper.Services.Dispose();
        bootstrapper.Services.Dispose();

        Assert.Equal(1, runs);
        Directory.Delete(folder, true);
    }

    private sealed class TestBootstrapper : Bootstrapper
    {
        public TestBootstrapper(IAtlasEnvironmentInfoProvider environment)
        {
            // The presentation part (WPF, not loadable here) adds the workbook, display,
            // performance and x-axis mapping services; the per-second metric timer hooks the WPF
            // dispatcher.
            ContainerConfigured += (_, builder) =>
            {
                builder.RegisterInstance(environment);
                builder.RegisterInstance(Fake<IWorkbookService>.Create().Object);
                builder.RegisterInstance(Fake<IActiveDisplayManager>.Create().Object);
                builder.RegisterInstance(Fake<IXAxisMappingsController>.Create().Object);
                builder.RegisterInstance(Fake<IPerformanceSettingsProvider>.Create().Object);
                builder.RegisterInstance(Fake<ITelemetryClient>.Create().Object);
                builder.RegisterInstance(Fake<IMetricPerSecondTimer>.Create().Object);
            };
        }

        public IContainer Services => this.Container;

        public bool Completed { get; private set; }

        protected override void OnConfigurationComplete()
        {
            this.Container.Resolve<IInitialisationStatusCoordinator>().InitialisationCompleted += (_, _) => this.Completed = true;
        }
    }
}
