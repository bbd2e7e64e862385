/*
 * Drives session files through the session service's load and unload queues end to end. Each test
 * waits for a loaded or unloaded event, or for a load-error signal, through a
 * TaskCompletionSource, and awaits it against a shared twenty-second limit. Each test writes a
 * fresh session file, reads its summary back through the file session service, and builds a load
 * request from that summary and a file context. The request either names a compare set or leaves
 * it empty. Handlers are attached before a request is queued, so an event raised on another thread
 * before the await is still captured.
 */
namespace RENVINIX.Atlas.Tests.Platform.Data;

using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Signals;
using RENVINIX.Atlas.Api.Core.Sessions;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Data.Workflows;
using SELNEVO.Core;

public sealed class SessionLoadTests
{
    /// <summary>
    /// Upper bound for every await on a completion source. WaitAsync throws TimeoutException past
    /// it, so a load or unload that never raises its event fails the test instead of hanging.
    /// </summary>
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(20);
    /// <summary>
    /// The service every test queues requests on and listens to; each test attaches its handlers to
    /// it before queuing anything.
    /// </summary>
    private readonly ISessionService sessions = ProgramServices.Resolve<ISessionService>();

    /// <summary>
    /// Builds a file load request aimed at an existing compare set by its instance identifier, with
    /// the composite session identifier left empty.
    /// </summary>
    private ISessionLoadRequest FileRequest(ICompositeSessionContainerController set, string file, ISessionSummary summary) =>
        ProgramServices.Resolve<ISessionLoadRequestFactory>().Create(set.InstanceIdentifier, CompositeSessionIdentifier.Empty, summary, new FileSessionLoadRequestContext(file));

    [Fact]
    public async Task ASessionFileIsLoadedIntoACompareSetAndUnloaded()
    {
        // Write returns the written path together with the session key, which is later compared
        // with the key of the loaded session controller.
        var (file, key) = SessionFiles.Write(SessionFiles.NewFolder());
        // Single throws unless exactly one summary comes back for the one file; that summary is
        // what the load request carries.
        var summary = ProgramServices.Resolve<IFileSessionService>().LoadSessionSummariesForFiles(new[] { file }, null, null, CancellationToken.None, ProgramServices.Resolve<IProgressSessionProcessingStatusUpdateFactory>().Create()).Single();
        var set = ProgramServices.NewSet();
        var loaded = new TaskCompletionSource<ICompositeSessionController>();
        // Filtering on the set keeps a load raised for another compare set from completing this
        // source, and TrySetResult ignores any later event instead of throwing.
        this.sessions.CompositeSessionLoaded += (_, e) => { if (e.CompositeSessionContainerController == set) loaded.TrySetResult(e.CompositeSessionController); };
        var unloaded = new TaskCompletionSource<CompositeSessionKey>();
        this.sessions.CompositeSessionUnloaded += (_, e) => unloaded.TrySetResult(e.CompositeSessionKey);

        // The queue call only reports that the request was accepted; the load completes later, so
        // the test awaits the event rather than checking the set here.
        Assert.True(this.sessions.QueueSessionLoadRequest(this.FileRequest(set, file, summary), new List<string>()));
        var composite = await loaded.Task.WaitAsync(Wait);
        // Exactly one session controller is expected in the composite, and the set must expose
        // that same composite object as its primary session.
        Assert.Equal(key, composite.SessionControllers.Single().Key);
        Assert.Same(composite, set.PrimaryCompositeSession);

        // The unload request names both the set and the composite by instance identifier and key,
        // taken from the loaded objects.
        var unload = ProgramServices.Resolve<ISessionUnloadRequestFactory>().Create(set.InstanceIdentifier, set.Key, composite.InstanceIdentifier, composite.Key);
        Assert.True(this.sessions.QueueSessionUnloadRequest(unload));
        Assert.Equal(composite.Key, await unloaded.Task.WaitAsync(Wait));
        // Once the unload event has fired, the set holds no composite sessions at all.
        Assert.Empty(set.CompositeSessions);
    }

    [Fact]
    public async Task ASessionFileLoadedIntoANewCompareSetCanThenBeUnloaded()
    {
        var (file, key) = SessionFiles.Write(SessionFiles.NewFolder());
        var summary = ProgramServices.Resolve<IFileSessionService>().LoadSessionSummariesForFiles(new[] { file }, null, null, CancellationToken.None, ProgramServices.Resolve<IProgressSessionProcessingStatusUpdateFactory>().Create()).Single();
        // Keeps the compare sets under the program's limit.
        ProgramServices.NewSet();
        var loaded = new TaskCompletionSource<(ICompositeSessionContainerController, ICompositeSessionController)>();
        // With no set to match on, the handler picks out this load by the key of the written file
        // and captures whichever set the service placed the composite in.
        this.sessions.CompositeSessionLoaded += (_, e) => { if (e.CompositeSessionController.SessionControllers.Any(s => s.Key == key)) loaded.TrySetResult((e.CompositeSessionContainerController, e.CompositeSessionController)); };

        // No set given: the load-action strategy adds one, and the set's queue must be freed once the load completes.
        var request = ProgramServices.Resolve<ISessionLoadRequestFactory>().Create(CompositeSessionContainerIdentifier.Empty, CompositeSessionIdentifier.Empty, summary, new FileSessionLoadRequestContext(file));
        Assert.True(this.sessions.QueueSessionLoadRequest(request, new List<string>()));
        // The set used for the unload is the one reported by the event, not one the test created.
        var (set, composite) = await loaded.Task.WaitAsync(Wait);

        var unloaded = new TaskCompletionSource<bool>();
        // Attached only after the load and filtered on the composite's key, so an unload of
        // another session cannot complete it.
        this.sessions.CompositeSessionUnloaded += (_, e) => { if (e.CompositeSessionKey == composite.Key) unloaded.TrySetResult(true); };
        var unload = ProgramServices.Resolve<ISessionUnloadRequestFactory>().Create(set.InstanceIdentifier, set.Key, composite.InstanceIdentifier, composite.Key);
        Assert.True(this.sessions.QueueSessionUnloadRequest(unload));
        await unloaded.Task.WaitAsync(Wait);
        Assert.Empty(set.CompositeSessions);
    }

    [Fact]
    public async Task LoadingASessionFileThatIsNotThereEndsInTheLoadErrorPath()
    {
        var folder = SessionFiles.NewFolder();
        var (file, _) = SessionFiles.Write(folder);
        // The summary is read while the file still exists; the delete below then leaves a request
        // whose file is gone.
        var summary = ProgramServices.Resolve<IFileSessionService>().LoadSessionSummariesForFiles(new[] { file }, null, null, CancellationToken.None, ProgramServices.Resolve<IProgressSessionProcessingStatusUpdateFactory>().Create()).Single();
        File.Delete(file);
        var set = ProgramServices.NewSet();
        var failed = new TaskCompletionSource<Exception>();
        // Failure is observed through the SessionLoadError signal on the bus; the test only needs
        // the carried exception to be non-null.
        ProgramServices.Resolve<ISignalBus>().Subscribe<SessionLoadError>(e => failed.TrySetResult(e.Exception));

        Assert.True(this.sessions.QueueSessionLoadRequest(this.FileRequest(set, file, summary), new List<string>()));
        Assert.NotNull(await failed.Task.WaitAsync(Wait));
        // A failed load must leave the target set without any composite session.
        Assert.Empty(set.CompositeSessions);
    }
}
