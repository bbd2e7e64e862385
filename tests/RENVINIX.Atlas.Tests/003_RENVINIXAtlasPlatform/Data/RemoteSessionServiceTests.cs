/*
 * Tests reaching sessions through a loopback session service: listing and finding them, loading
 * one with its data, a failed load, signing in and saved connections. Each test builds its own
 * service over a new folder holding two written sessions, Run 1 and Warmup. It points the
 * connection at the address the started service gives and queries it through a provider of its
 * own. Loads and connections go through the shared program container. Each connection added there
 * is recorded in added, and Dispose removes it and its saved setting before disposing the provider
 * and the service.
 */
namespace RENVINIX.Atlas.Tests.Platform.Data;

using RENVINIX.Atlas.Api.Configuration;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Core.Sessions;
using RENVINIX.Atlas.Api.Data.DataSource;
using RENVINIX.Atlas.Api.Data.ParameterDataAccess;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Search;
using RENVINIX.Atlas.Api.Signals;
using RENVINIX.Atlas.Platform.Data.DataSource;
using RENVINIX.Atlas.Platform.Data.Sessions;
using RENVINIX.Atlas.Platform.Properties;
using RENVINIX.Atlas.Platform.RTA;
using RENVINIX.Atlas.Tests.Api;
using RTA.LoopbackService;
using SELNEVO.RTA.API;

public sealed class RemoteSessionServiceTests : IDisposable
{
    private readonly LoopbackRtaService service;
    private readonly ServiceConnection connection = new(Guid.NewGuid());
    private readonly RTASessionManagerProvider provider = new();
    private readonly RTASessionQueryService queries;

    public RemoteSessionServiceTests()
    {
        var folder = SessionFiles.NewFolder();
        SessionFiles.Write(folder, "Run 1");
        SessionFiles.Write(folder, "Warmup");
        this.service = new LoopbackRtaService(SqlRaceSessionSource.ForPaths(new[] { folder }));
        this.connection.Config = new ServiceConfig(this.service.Start());
        this.queries = new RTASessionQueryService(new TestSignalBus(), this.provider);
    }

    [Fact]
    public async Task TheServiceListsItsSessionsAndFindsOneByIdentity()
    {
        Assert.True(await this.queries.IsServiceAvailableAsync(this.connection));
        var all = await this.queries.ListSessionsAsync(this.connection, 10);
        // Both sessions come back within the limit of 10; they are sorted first because the test
        // does not rely on listing order.
        Assert.Equal(new[] { "Run 1", "Warmup" }, all.Select(s => s.Identifier).OrderBy(s => s));

        // The keyword leaves only Run 1, whose identity must then find the same session key.
        var runs = await this.queries.ListSessionsAsync(this.connection, 10, new Expression { Keywords = "Run" });
        var run = Assert.Single(runs);
        var found = await this.queries.FindSessionByIdentityAsync(this.connection, run.Identity);
        Assert.Equal(run.Key, found.Key);
    }

    [Fact]
    public async Task ASessionListedByTheServiceLoadsWithItsData()
    {
        var run = (await this.queries.ListSessionsAsync(this.connection, 10)).Single(s => s.Identifier == "Run 1");
        // The session loads through the program's session service, with a context naming the
        // service and the session's identity.
        var composite = await ProgramServices.LoadAsync(run, new ServiceSessionLoadRequestContext(run.ServiceUri, null, run.Identity));

        Assert.Equal(new short[] { 1, 2 }, composite.Laps.Select(l => l.Number));
        // nEngine is written at 2 Hz with values counting up from 1000. The window from Start to
        // Start + 1.5 s therefore holds the samples at 0, 0.5, 1 and 1.5 s, which are 1000 to
        // 1003.
        var values = ProgramServices.Resolve<IPdaService>().GetCompositePda(composite.Key, "nEngine:Chassis").GetSamples(10, SessionFiles.Start, SessionFiles.Start + 1_500_000_000L);
        Assert.Equal(new double[] { 1000, 1001, 1002, 1003 }, values.Data.Take(values.SampleCount));
    }

    [Fact]
    public async Task ASessionTheServiceNoLongerHasFailsToLoadWithTheServicesAnswer()
    {
        var run = (await this.queries.ListSessionsAsync(this.connection, 10)).First();
        var failed = new TaskCompletionSource<Exception>();
        using var subscription = ProgramServices.Resolve<ISignalBus>().Subscribe<SessionLoadError>(e => failed.TrySetResult(e.Exception));
        var sessions = ProgramServices.Resolve<ISessionService>();
        // The request names a changed identity that the service does not hold, and the failure
        // arrives as the SessionLoadError signal subscribed above.
        var request = ProgramServices.Resolve<ISessionLoadRequestFactory>().Create(ProgramServices.NewSet().InstanceIdentifier, CompositeSessionIdentifier.Empty, run,
            new ServiceSessionLoadRequestContext(run.ServiceUri, null, run.Identity + "-gone"));
        Assert.True(sessions.QueueSessionLoadRequest(request, new List<string>()));

        var error = Assert.IsType<RTAServerException>(await failed.Task.WaitAsync(TimeSpan.FromSeconds(20)));
        // The exception's status code carries the service's not-found answer.
        Assert.Equal(System.Net.HttpStatusCode.NotFound, error.StatusCode);
    }

    /// <summary>
    /// These sign-in settings use client id atlas and authorization endpoints on a reserved invalid
    /// domain; the tests vary only the service address.
    /// </summary>
    private static ServiceConfig SignInConfig(Uri service) =>
        new(service, null, new ServiceAuthorizationConfig("atlas", new Uri("https://sign-in.invalid/authorize"), new Uri("https://sign-in.invalid/token")));

    /// <summary>
    /// These are the instances added to the shared controller, which Dispose removes again.
    /// </summary>
    private readonly List<Guid> added = new();

    /// <summary>
    /// Adds or updates the connection in the shared controller, then polls up to 100 times at 50 ms
    /// (5 s) until its state leaves Unknown. The source is returned even if the state never leaves
    /// Unknown.
    /// </summary>
    private async Task<IServiceDataSource> AddConnection(Guid instance, ServiceConfig config, ServiceAccessToken token)
    {
        var controller = ProgramServices.Resolve<IServiceConnectionController>();
        controller.AddOrUpdate(instance, "Loopback", config, token);
        this.added.Add(instance);
        var source = controller.ServiceConnections.Single(s => s.Connection.Instance == instance);
        for (var tries = 0; tries < 100 && source.State == DataSourceConnectionState.Unknown; tries++)
        {
            await Task.Delay(50);
        }

        return source;
    }

    [Fact]
    public async Task SigningInChecksTheServiceAndTheConnectionKeepsTheToken()
    {
        var config = SignInConfig(this.connection.Config.Uri);
        var (token, state) = await ProgramServices.Resolve<IServiceAuthorization>().ServiceLoginAsync(config);
        Assert.Equal(DataSourceConnectionState.Connected, state);

        var source = await AddConnection(this.connection.Instance, config, token);
        // The connection keeps the same token object that the sign-in returned.
        Assert.Same(token, source.Connection.AccessToken);
        Assert.Equal(DataSourceConnectionState.Active, source.State);
    }

    [Fact]
    public async Task SigningInToAServiceThatDoesNotAnswerIsRefusedAndItsConnectionIsUnavailable()
    {
        // Asking for port 0 gets a free port from the system, and stopping the listener at once
        // leaves nothing answering on it.
        var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        probe.Start();
        var silent = new Uri($"http://127.0.0.1:{((System.Net.IPEndPoint)probe.LocalEndpoint).Port}/");
        probe.Stop();
        var config = SignInConfig(silent);

        var (token, state) = await ProgramServices.Resolve<IServiceAuthorization>().ServiceLoginAsync(config);
        Assert.Equal(DataSourceConnectionState.Invalid, state);
        // Sign-in is refused as Invalid, and the connection added with its token is Unavailable.
        Assert.Equal(DataSourceConnectionState.Unavailable, (await AddConnection(Guid.NewGuid(), config, token)).State);
    }

    [Fact]
    public async Task SavedConnectionsAreReadBackAtStartAndABrokenOneIsSkipped()
    {
        var config = SignInConfig(this.connection.Config.Uri);
        await AddConnection(this.connection.Instance, config, null);
        var broken = Guid.NewGuid();
        var settings = ProgramServices.Resolve<IConfigurationService>();
        // Saves a connection entry whose JSON holds only a name, which the restarted controller
        // must skip.
        settings.WriteInstanceValue(PlatformResources.SettingsCategoryGeneral, PlatformResources.SettingsSubCategoryServiceConnections, PlatformResources.SettingServiceConnections, broken.ToString(), "Json", "{ \"name\": \"Broken\" }");
        this.added.Add(broken);

        // A second controller over the same settings reads the saved connections, as the program
        // does at its start.
        using var restarted = new ServiceConnectionController(Fake<ILogger>.Create().Object, ProgramServices.Resolve<IDataSourceFactory>(), settings);
        restarted.Initialise();
        // Only this test's two instances are checked, so other saved connections do not matter.
        var read = restarted.ServiceConnections.Select(s => s.Connection).Where(c => c.Instance == this.connection.Instance || c.Instance == broken).ToList();
        var saved = Assert.Single(read);
        Assert.Equal(("Loopback", config.Uri, "atlas"), (saved.FriendlyName, saved.Config.Uri, saved.Config.Authorization.ClientId));
    }

    public void Dispose()
    {
        foreach (var instance in this.added)
        {
            ProgramServices.Resolve<IServiceConnectionController>().Remove(instance);
            ProgramServices.Resolve<IConfigurationService>().RemoveInstance(PlatformResources.SettingsCategoryGeneral, PlatformResources.SettingsSubCategoryServiceConnections, PlatformResources.SettingServiceConnections, instance.ToString());
        }

        this.provider.Dispose();
        this.service.Dispose();
    }
}
