namespace RENVINIX.Atlas.Tests.Platform.Data;

using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Signals;
using RENVINIX.Atlas.Api.Core.Sessions;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Data.Workflows;
using SELNEVO.Core;

public sealed class SessionLoadTests
{
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(20);
    private readonly ISessionService sessions = ProgramServices.Resolve<ISessionService>();

    private ISessionLoadRequest FileRequest(ICompositeSessionContainerController set, string file, ISessionSummary summary) =>
        ProgramServices.Resolve<ISessionLoadRequestFactory>().Create(set.InstanceIdentifier, CompositeSessionIdentifier.Empty, summary, new FileSessionLoadRequestContext(file));

    [Fact]
    public async Task ASessionFileIsLoadedIntoACompareSetAndUnloaded()
    {
        var (file, key) = SessionFiles.Write(SessionFiles.NewFolder());
        var summary = ProgramServices.Resolve<IFileSessionService>().LoadSessionSummariesForFiles(new[] { file }, null, null, CancellationToken.None, ProgramServices.Resolve<IProgressSessionProcessingStatusUpdateFactory>().Create()).Single();
        var set = ProgramServices.NewSet();
        var loaded = new TaskCompletionSource<ICompositeSessionController>();
        this.sessions.CompositeSessionLoaded += (_, e) => { if (e.CompositeSessionContainerController == set) loaded.TrySetResult(e.CompositeSessionController); };
        var unloaded = new TaskCompletionSource<CompositeSessionKey>();
        this.sessions.CompositeSessionUnloaded += (_, e) => unloaded.TrySetResult(e.CompositeSessionKey);

        Assert.True(this.sessions.QueueSessionLoadRequest(this.FileRequest(set, file, summary), new List<string>()));
        var composite = await loaded.Task.WaitAsync(Wait);
        Assert.Equal(key, composite.SessionControllers.Single().Key);
        Assert.Same(composite, set.PrimaryCompositeSession);

        var unload = ProgramServices.Resolve<ISessionUnloadRequestFactory>().Create(set.InstanceIdentifier, set.Key, composite.InstanceIdentifier, composite.Key);
        Assert.True(this.sessions.QueueSessionUnloadRequest(unload));
        Assert.Equal(composite.Key, await unloaded.Task.WaitAsync(Wait));
        Assert.Empty(set.CompositeSessions);
    }

    [Fact]
    public async Task LoadingASessionFileThatIsNotThereEndsInTheLoadErrorPath()
    {
        var folder = SessionFiles.NewFolder();
        var (file, _) = SessionFiles.Write(folder);
        var summary = ProgramServices.Resolve<IFileSessionService>().LoadSessionSummariesForFiles(new[] { file }, null, null, CancellationToken.None, ProgramServices.Resolve<IProgressSessionProcessingStatusUpdateFactory>().Create()).Single();
        File.Delete(file);
        var set = ProgramServices.NewSet();
        var failed = new TaskCompletionSource<Exception>();
        ProgramServices.Resolve<ISignalBus>().Subscribe<SessionLoadError>(e => failed.TrySetResult(e.Exception));

        Assert.True(this.sessions.QueueSessionLoadRequest(this.FileRequest(set, file, summary), new List<string>()));
        Assert.NotNull(await failed.Task.WaitAsync(Wait));
        Assert.Empty(set.CompositeSessions);
    }
}
