/*
 * Loads a session written as live into a new compare set through a queued load request. The tests
 * then add events, a marker and transient data to it, watch its end time grow, and check that
 * invalid additions are refused. Each await uses a TaskCompletionSource completed from a session
 * or composite event and bounded by Wait, because those events may arrive after the adding call
 * returns.
 */
namespace RENVINIX.Atlas.Tests.Platform.Data;

using RENVINIX.Atlas.Api.Core.Sessions;
using RENVINIX.Atlas.Api.Data;
using RENVINIX.Atlas.Api.Data.Events;
using RENVINIX.Atlas.Api.Data.Events.Interfaces;
using RENVINIX.Atlas.Api.Data.ParameterDataAccess;
using RENVINIX.Atlas.Api.Data.Sessions;

public sealed class LiveSessionTests
{
    /// <summary>
    /// A TimeoutException is raised if an awaited event has not come within 20 s.
    /// </summary>
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(20);

    /// <summary>Loads a recording session into a new compare set as LiveSessionLoadManager does.</summary>
    private static async Task<ICompositeSessionController> LoadLiveAsync()
    {
        // Written with live: true so that the loaded session's state is Live.
        var (file, key) = SessionFiles.Write(SessionFiles.NewFolder(), "Live run", live: true);
        var connection = SessionFiles.ConnectionString(file);
        // The summary is loaded from the file's database by key and then passed to the load
        // request.
        var summary = ProgramServices.Resolve<ISessionQueryService>().LoadSessionSummary(connection, key);
        var sessions = ProgramServices.Resolve<ISessionService>();
        var set = ProgramServices.NewSet();
        var loaded = new TaskCompletionSource<ICompositeSessionController>();
        // Other loads can raise CompositeSessionLoaded too, so only the event for this test's set
        // completes the task.
        EventHandler<CompositeSessionControllerEventArgs> handler = (_, e) => { if (e.CompositeSessionContainerController == set) loaded.TrySetResult(e.CompositeSessionController); };
        // Subscribed before the request is queued so the load event cannot be missed.
        sessions.CompositeSessionLoaded += handler;
        try
        {
            var request = ProgramServices.Resolve<ISessionLoadRequestFactory>().Create(set.InstanceIdentifier, CompositeSessionIdentifier.Empty, summary, new DatabaseSessionLoadRequestContext(connection, null));
            // True means the request was accepted; the load itself completes later.
            Assert.True(sessions.QueueSessionLoadRequest(request, new List<string>()));
            return await loaded.Task.WaitAsync(Wait);
        }
        finally
        {
            // Unsubscribed in finally, so a timeout also removes the handler.
            sessions.CompositeSessionLoaded -= handler;
        }
    }

    [Fact]
    public async Task AnEventAMarkerAndTransientDataAreAddedToALiveSession()
    {
        var composite = await LoadLiveAsync();
        var session = Assert.Single(composite.SessionControllers);
        Assert.Equal(SessionState.Live, session.State);

        var events = ProgramServices.Resolve<ISessionEventService>();
        // Three seconds into the session, inside its range, so the definition is accepted.
        var at = SessionFiles.Start + 3_000_000_000L;
        var definition = events.AddEventDefinition(composite.Key, at, "Driver note", "Chassis", EventPriority.Medium);
        Assert.NotNull(definition);
        // The session takes up new definitions a moment later and then builds the events it had to skip.
        var added = new TaskCompletionSource<bool>();
        // Either event may signal the new event. TrySetResult keeps the second signal from
        // throwing when both fire.
        session.EventDataAdded += (_, _) => added.TrySetResult(true);
        session.EventDefinitionsChanged += (_, _) => { if (session.Events.Any(e => e.Timestamp == at)) added.TrySetResult(true); };
        // Adds an event with the definition's id at the same time, carrying one value, 42.0.
        Assert.True(events.AddEvent(composite.Key, definition.EventDefinitionId, at, new[] { 42.0 }));
        await added.Task.WaitAsync(Wait);
        var note = Assert.Single(session.Events, e => e.Timestamp == at);
        // The event takes its name and group from the definition added above.
        Assert.Equal(("Driver note", "Chassis"), (note.Name, note.GroupName));

        var marked = new TaskCompletionSource<bool>();
        composite.MarkerAdded += (_, _) => marked.TrySetResult(true);
        ProgramServices.Resolve<ISessionMarkerService>().AddTransientMarker(session.Key, at, "Box", "Box this lap");
        await marked.Task.WaitAsync(Wait);
        // Markers holds pairs of marker and session key; the marker must belong to this session.
        Assert.Contains(composite.Markers, m => m.marker.Label == "Box" && m.sessionKey == session.Key);

        var transient = ProgramServices.Resolve<ITransientDataService>();
        Assert.True(transient.AddParameter(composite, "vDelta:Calc", "vDelta", "Speed delta", new[] { "Deltas" }, -50, 50));
        // Three values starting at Start, 100 ms apart: Start, Start + 100 ms and Start + 200 ms.
        Assert.True(transient.AddData(composite, "vDelta:Calc", SessionFiles.Start, 100_000_000L, new[] { 1.0, 2.0, 3.0 }));
        Assert.NotNull(composite.GetParameterByIdentifier("vDelta:Calc"));
        var values = ProgramServices.Resolve<IPdaService>().GetCompositePda(composite.Key, "vDelta:Calc").GetSamples(10, SessionFiles.Start, SessionFiles.Start + 200_000_000L);
        // The read from Start to Start + 200 ms returns all three values as they were added.
        Assert.Equal(new[] { 1.0, 2.0, 3.0 }, values.Data.Take(values.SampleCount));
    }

    [Fact]
    public async Task TheGrowingEndOfALiveSessionIsReported()
    {
        var composite = await LoadLiveAsync();
        var session = Assert.Single(composite.SessionControllers);
        var grown = new TaskCompletionSource<bool>();
        session.EndTimeChanged += (_, _) => grown.TrySetResult(true);

        var transient = ProgramServices.Resolve<ITransientDataService>();
        Assert.True(transient.AddParameter(composite, "vLate:Calc", "vLate", null, new[] { "Deltas" }, 0, 10));
        // Two values starting one second after End push data past the session's end, which raises
        // EndTimeChanged.
        Assert.True(transient.AddData(composite, "vLate:Calc", SessionFiles.End + 1_000_000_000L, 100_000_000L, new[] { 1.0, 2.0 }));
        await grown.Task.WaitAsync(Wait);
        Assert.True(session.EndTime > SessionFiles.End);
    }

    [Fact]
    public async Task AnEventOutsideEverySessionOfTheCompositeIsRefused()
    {
        var composite = await LoadLiveAsync();
        var events = ProgramServices.Resolve<ISessionEventService>();
        // Sixty seconds past End, outside every session of the composite.
        var after = SessionFiles.End + 60_000_000_000L;

        // AddEventDefinition gives null for a time that no session covers.
        Assert.Null(events.AddEventDefinition(composite.Key, after, "Late note", "Chassis", EventPriority.Low));
        Assert.False(events.AddEvent(composite.Key, 7, after));
        Assert.DoesNotContain(composite.SessionControllers.Single().Events, e => e.Timestamp == after);
    }

    [Fact]
    public async Task TransientParametersRefuseDuplicateOrMalformedIdentifiersAndUnpairedData()
    {
        var composite = await LoadLiveAsync();
        var transient = ProgramServices.Resolve<ITransientDataService>();
        // A group name of a single space is accepted.
        Assert.True(transient.AddParameter(composite, "gLat:Calc", "gLat", null, new[] { " " }, -5, 5));

        // The same identifier is refused a second time, even with different groups.
        Assert.False(transient.AddParameter(composite, "gLat:Calc", "gLat", null, Array.Empty<string>(), -5, 5));
        // An identifier with three colon-separated parts is refused.
        Assert.False(transient.AddParameter(composite, "gLat:Calc:Extra", "gLat2", null, Array.Empty<string>(), -5, 5));
        // One timestamp with two values is refused as unpaired.
        Assert.False(transient.AddData(composite, "gLat:Calc", new[] { SessionFiles.Start }, new[] { 1.0, 2.0 }));
        // Data for a parameter that was never added is refused.
        Assert.False(transient.AddData(composite, "gLong:Calc", SessionFiles.Start, 100_000_000L, new[] { 1.0 }));
        Assert.True(transient.AddData(composite, "gLat:Calc", new[] { SessionFiles.Start, SessionFiles.Start + 100_000_000L }, new[] { 1.0, 2.0 }));
        Assert.True(transient.RemoveData(composite, "gLat:Calc"));
        // After RemoveData, reading across the whole session returns no samples.
        Assert.Equal(0, ProgramServices.Resolve<IPdaService>().GetCompositePda(composite.Key, "gLat:Calc").GetSamples(10, SessionFiles.Start, SessionFiles.End).SampleCount);
        // Removing a parameter that was never added returns false.
        Assert.False(transient.RemoveParameter(composite, "gLong:Calc"));
    }
}
