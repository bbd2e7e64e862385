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
using RENVINIX.Atlas.Tests.Api;

/// <summary>
/// The program's container (Bootstrapper.Run(false), once per test run: it may be built only once a
/// process) with what SqlRaceInitialiser sets up once the licensed core has started: the session
/// manager, the file session manager and the watcher. The connection controllers are not started
/// (their state checks would run through every test): the tests refresh them where they need them.
/// </summary>
internal static class ProgramServices
{
    private static readonly Lazy<IContainer> Services = new(Build);

    public static T Resolve<T>() => Services.Value.Resolve<T>();

    /// <summary>Loads a session file into a compare set (a new one unless given) through the session service.</summary>
    public static Task<ICompositeSessionController> LoadFileAsync(string file, ICompositeSessionContainerController set = null) =>
        LoadAsync(Summary(file), new FileSessionLoadRequestContext(file), set);

    /// <summary>Loads a session file into a new compare set, queued by the given call with the file's summary.</summary>
    public static Task<ICompositeSessionController> LoadFileAsync(string file, Func<ICompositeSessionContainerController, ISessionSummary, bool> queue) =>
        LoadAsync(Summary(file), null, queue);

    /// <summary>Loads the session a summary and load context name into a compare set (a new one unless given) through the session service.</summary>
    public static Task<ICompositeSessionController> LoadAsync(ISessionSummary summary, ISessionLoadRequestContext context, ICompositeSessionContainerController set = null) =>
        LoadAsync(summary, set, (target, _) => Resolve<ISessionService>().QueueSessionLoadRequest(
            Resolve<ISessionLoadRequestFactory>().Create(target.InstanceIdentifier, CompositeSessionIdentifier.Empty, summary, context), new List<string>()));

    /// <summary>
    /// A new compare set. The program holds 22 at most, so when they run low the sets of earlier
    /// tests (the oldest) are removed first.
    /// </summary>
    public static ICompositeSessionContainerController NewSet()
    {
        var sessions = Resolve<ISessionService>();
        if (sessions.CompositeSessionContainerControllers.Count() >= 18)
        {
            foreach (var old in sessions.CompositeSessionContainerControllers.SkipLast(4).ToList())
            {
                sessions.RemoveCompositeSessionContainer(old.InstanceIdentifier);
            }
        }

        return sessions.AddCompositeSessionContainer();
    }

    private static ISessionSummary Summary(string file) =>
        Resolve<IFileSessionService>().LoadSessionSummariesForFiles(new[] { file }, null, null, CancellationToken.None, Resolve<IProgressSessionProcessingStatusUpdateFactory>().Create()).Single();

    /// <summary>Loads the session of a summary into a compare set (a new one unless given), queued by the given call.</summary>
    public static async Task<ICompositeSessionController> LoadAsync(ISessionSummary summary, ICompositeSessionContainerController set, Func<ICompositeSessionContainerController, ISessionSummary, bool> queue)
    {
        var sessions = Resolve<ISessionService>();
        set ??= NewSet();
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
            Assert.True(queue(set, summary));
            var composite = await loaded.Task.WaitAsync(TimeSpan.FromSeconds(20));
            // The session controllers sync their laps on the load's own thread, which may finish
            // after the loaded event; the parameters not asked for load afterwards on the task pool.
            for (var tries = 0; tries < 200 && (composite.SessionControllers.Any(s => s.Laps == null) || composite.Parameters.Count == 0); tries++)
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
            // The workbook service registers a session query limit of 1000 by default.
            builder.RegisterInstance(Fake<IPerformanceSettingsProvider>.Create().Answer(nameof(IPerformanceSettingsProvider.GetSessionQueryLimit), 1000).Object);
            // Its dispatcher scheduler provider (WPF) does not load here: the program's work queues
            // get none, and the data layer's queues (statistics) run their work on the update loop.
            builder.RegisterType<RENVINIX.Atlas.Platform.Work.WorkQueueFactory>().As<RENVINIX.Atlas.Api.Work.IWorkQueueFactory>().SingleInstance()
                .WithParameter(new TypedParameter(typeof(RENVINIX.Atlas.Api.Presentation.IDispatcherSchedulerProvider), null));
            // The program allows one telemetry client a process; other tests' containers hold it.
            builder.RegisterInstance(Fake<RENVINIX.Atlas.Platform.Diagnostics.AppInsights.ITelemetryClient>.Create().Object);
            // A recorder plugin, as a plugin's module registers it.
            builder.RegisterType<TestRecorderPlugin>().As<RENVINIX.Atlas.Api.Plugins.IAtlasRecorderPlugin>();
        };
        bootstrapper.Run(false);
        var services = bootstrapper.Services;
        services.Resolve<ISessionManagerAdapter>().InitialiseSessionManager();
        services.Resolve<IFileSessionManagerAdapter>().InitialiseFileSessionManager();
        services.Resolve<IFileSessionWatcherAdapter>().InitialiseFileSessionWatcher();
        // The program's start creates its monitors and initialises the recorder plugins.
        foreach (var monitor in services.Resolve<IEnumerable<RENVINIX.Atlas.Api.Initialisation.MonitorInstanceRegistration>>())
        {
            services.Resolve(monitor.Type);
        }

        services.Resolve<IEnumerable<RENVINIX.Atlas.Api.Initialisation.IInitialise>>().OfType<RENVINIX.Atlas.Platform.Interfaces.Initialisation.IAtlasRecorderPluginInitialiser>().Single().Initialise();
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
