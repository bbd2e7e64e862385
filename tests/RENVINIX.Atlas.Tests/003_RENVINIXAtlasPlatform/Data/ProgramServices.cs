// The program's services are shared by the tests of every part and raise their events to every
// listener, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RENVINIX.Atlas.Tests.Platform.Data;

using Autofac;
using RENVINIX.Atlas.Api.AxisMapping;
using RENVINIX.Atlas.Api.Core.Sessions;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Presentation.Configuration;
using RENVINIX.Atlas.Api.Presentation.Displays;
using RENVINIX.Atlas.Api.Presentation.Workbooks;
using RENVINIX.Atlas.Platform;
using RENVINIX.Atlas.Platform.Interfaces.Data.Adapters;
using RENVINIX.Atlas.Platform.Interfaces.Data.Sessions;
using RENVINIX.Atlas.Tests.Api;

/// <summary>
/// The program's container (Bootstrapper.Run(false), once per test run: it may be built only once a
/// process) with what SqlRaceInitialiser sets up once the licensed core has started: the session
/// manager, the file session manager and the watcher.
/// </summary>
internal static class ProgramServices
{
    private static readonly Lazy<IContainer> Services = new(Build);

    public static T Resolve<T>() => Services.Value.Resolve<T>();

    /// <summary>Loads a session file into a compare set (a new one unless given) through the session service.</summary>
    public static Task<ICompositeSessionController> LoadFileAsync(string file, ICompositeSessionContainerController set = null)
    {
        var summary = Resolve<IFileSessionManager>().LoadSessionSummariesForFiles(new[] { file }, null, null, CancellationToken.None, Resolve<IProgressSessionProcessingStatusUpdateFactory>().Create()).Single();
        return LoadAsync(summary, new FileSessionLoadRequestContext(file), set);
    }

    /// <summary>Loads the session a summary and load context name into a compare set (a new one unless given) through the session service.</summary>
    public static async Task<ICompositeSessionController> LoadAsync(ISessionSummary summary, ISessionLoadRequestContext context, ICompositeSessionContainerController set = null)
    {
        var sessions = Resolve<ISessionService>();
        set ??= sessions.AddCompositeSessionContainer();
        var loaded = new TaskCompletionSource<ICompositeSessionController>();
        EventHandler<CompositeSessionControllerEventArgs> handler = (_, e) =>
        {
            if (e.CompositeSessionContainerController == set)
            {
                loaded.TrySetResult(e.CompositeSessionController);
            }
        };
        sessions.CompositeSessionLoaded += handler;
        try
        {
            var request = Resolve<ISessionLoadRequestFactory>().Create(set.InstanceIdentifier, CompositeSessionIdentifier.Empty, summary, context);
            Assert.True(sessions.QueueSessionLoadRequest(request, new List<string>()));
            var composite = await loaded.Task.WaitAsync(TimeSpan.FromSeconds(20));
            // The session controllers sync their laps on the load's own thread, which may finish
            // after the loaded event.
            for (var tries = 0; tries < 200 && composite.SessionControllers.Any(s => s.Laps == null); tries++)
            {
                await Task.Delay(100);
            }

            return composite;
        }
        finally
        {
            sessions.CompositeSessionLoaded -= handler;
        }
    }

    private static IContainer Build()
    {
        var bootstrapper = new TestBootstrapper();
        // The presentation part (WPF, not loadable here) adds the workbook, display, performance
        // and x-axis mapping services the data layer takes.
        bootstrapper.ContainerConfigured += (_, builder) =>
        {
            // The client platform part, as the program's start registers it.
            builder.RegisterModule<RENVINIX.Atlas.Client.Platform.ClientPlatformModule>();
            builder.RegisterInstance(new AtlasEnvironmentInfoProvider(Directory.CreateTempSubdirectory("atlas-data-").FullName)).As<RENVINIX.Atlas.Api.IAtlasEnvironmentInfoProvider>();
            builder.RegisterInstance(Fake<IWorkbookService>.Create().Object);
            builder.RegisterInstance(Fake<IActiveDisplayManager>.Create().Object);
            builder.RegisterInstance(Fake<IXAxisMappingsController>.Create().Object);
            builder.RegisterInstance(Fake<IPerformanceSettingsProvider>.Create().Object);
            // The program allows one telemetry client a process; other tests' containers hold it.
            builder.RegisterInstance(Fake<RENVINIX.Atlas.Platform.Diagnostics.AppInsights.ITelemetryClient>.Create().Object);
        };
        bootstrapper.Run(false);
        var services = bootstrapper.Services;
        services.Resolve<ISessionManagerAdapter>().InitialiseSessionManager();
        services.Resolve<IFileSessionManagerAdapter>().InitialiseFileSessionManager();
        services.Resolve<IFileSessionWatcherAdapter>().InitialiseFileSessionWatcher();
        // The presentation's x-axis mappings controller (faked above) makes the time mapping the default.
        var time = services.Resolve<RENVINIX.Atlas.Platform.Interfaces.AxisMapping.ITimeModeMappingRegistration>();
        var adapter = services.Resolve<RENVINIX.Atlas.Platform.AxisMapping.IXAxisMappingAdapterFactory>().Create(time.UniqueId, services.Resolve<RENVINIX.Atlas.Platform.Interfaces.AxisMapping.ITimeModeMapping>(), time.Name, false);
        services.Resolve<IDefaultXAxisMappingProvider>().DefaultXAxisMappingInstance = services.Resolve<RENVINIX.Atlas.Platform.AxisMapping.IXAxisMappingInstanceFactory>().Create(adapter, null);
        return services;
    }

    private sealed class TestBootstrapper : Bootstrapper
    {
        public IContainer Services => this.Container;
    }
}
