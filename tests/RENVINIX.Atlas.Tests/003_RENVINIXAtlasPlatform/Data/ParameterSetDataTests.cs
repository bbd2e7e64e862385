/*
 * Drives a parameter set provider the way a display does, against a session file that holds vCar
 * at 10 Hz with each value equal to its sample index, so every expected value follows from time
 * alone. Most tests build their provider through DisplayOfVCarAsync, send a data, sample,
 * statistics or plain refresh, wait on the matching completion event or pipeline callback, then
 * read the result the controller keeps. The last test instead drives the composite data workflow
 * directly with faked session and parameter controllers to check that each session gets its own
 * statuses.
 */
namespace RENVINIX.Atlas.Tests.Platform.Data;

using System.Collections.Concurrent;
using System.ComponentModel;
using System.Threading.Tasks.Dataflow;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Core;
using RENVINIX.Atlas.Api.Data;
using RENVINIX.Atlas.Api.Data.Factories;
using RENVINIX.Atlas.Api.Data.ParameterDataAccess;
using RENVINIX.Atlas.Api.Data.Parameters;
using RENVINIX.Atlas.Api.Data.Request;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Model;
using RENVINIX.Atlas.Platform.Data.Client;
using RENVINIX.Atlas.Platform.Data.Request;
using RENVINIX.Atlas.Platform.Data.Workflows;
using RENVINIX.Atlas.Platform.Interfaces.Data.Request;
using RENVINIX.Atlas.Tests.Api;
using SELNEVO.Core;

/// <summary>Parameter data through the parameter set provider, as a display asks for it.</summary>
public class ParameterSetDataTests
{
    [Fact]
    public async Task AProvidersSetGetsItsDataForARangeAsTheSessionHoldsIt()
    {
        var provider = await DisplayOfVCarAsync();
        var controller = provider.ParameterSetControllers.Single().Primary;
        var changed = new TaskCompletionSource();
        // The handler is attached before the refresh is sent, so a result that arrives at once
        // still completes the task, and TrySetResult ignores any later change events.
        controller.DataResultChanged += (_, _) => changed.TrySetResult();

        // vCar: 10 Hz, value = sample index; 2 s to 3 s in ten samples holds samples 20 to 29.
        var range = new DataRange(SessionFiles.Start + 2_000_000_000L, SessionFiles.Start + 3_000_000_000L, 10);
        // Times count nanoseconds from the session start: 2_000_000_000 is 2 s, which at 10 Hz is
        // sample 20.
        provider.RefreshCompositeData(provider.CompositeSessionContainerController.Key, range, range.Start, 10, range.SampleInterval, false);

        // WaitAsync throws a TimeoutException after 10 s, which fails the test instead of leaving
        // it hanging if the event is never raised.
        await changed.Task.WaitAsync(TimeSpan.FromSeconds(10));
        var values = controller.GetDataResultLocked().Result;
        // Only the first SampleCount entries are compared, so any unused room at the end of Data
        // does not count.
        Assert.Equal(Enumerable.Range(20, 10).Select(i => (double)i), values.Data.Take(values.SampleCount));
    }

    [Fact]
    public async Task AProvidersSetGetsTheSamplesOfARange()
    {
        var provider = await DisplayOfVCarAsync();
        var controller = provider.ParameterSetControllers.Single().Primary;
        var changed = new TaskCompletionSource();
        controller.SampleDataResultChanged += (_, _) => changed.TrySetResult();

        // vCar: 10 Hz, value = sample index; 2 s to 2.5 s holds samples 20 to 25.
        var range = new DataRange(SessionFiles.Start + 2_000_000_000L, SessionFiles.Start + 2_500_000_000L);
        // Unlike the data refresh, no point count or interval is given; six values, 20 to 25, mean
        // both ends of the range, 2.0 s and 2.5 s, are included.
        provider.RefreshCompositeSampleData(provider.CompositeSessionContainerController.Key, range, range.Start, 0, false);

        await changed.Task.WaitAsync(TimeSpan.FromSeconds(10));
        var samples = controller.GetSampleDataResultLocked().Result;
        Assert.Equal(Enumerable.Range(20, 6).Select(i => (double)i), samples.Data.Take(samples.SampleCount));
    }

    [Fact]
    public async Task ASampleRequestGetsAsManySamplesAsItCountsAfterOrBeforeItsStart()
    {
        var provider = await DisplayOfVCarAsync();
        var set = provider.ParameterSetControllers.Single();
        // Results arrive on the pipeline's callback and the blocking collection hands them to the
        // test thread; the error callback fails the test with the pipeline's message.
        var results = new BlockingCollection<ICompositeSampleDataResult>();
        var pipeline = ProgramServices.Resolve<IRequestsPipelineFactory>().CreateCompositeSamplePipeline(r => results.Add(r.response), (_, _, e) => Assert.Fail(e.Message));
        var at = SessionFiles.Start + 2_000_000_000L;

        // Each call builds a new request with a zero-length range at 2 s and a count of 3, posts
        // it and blocks up to 10 s for one result, so the two calls share the pipeline without
        // their results mixing.
        double[] Samples(SampleDirection direction)
        {
            var request = (ICompositeSampleDataRequest)ProgramServices.Resolve<IRequestsFactory>().CreateCompositeSampleRequest(Guid.NewGuid(), provider.CompositeSessionContainerController.Key, set, new DataRange(at, at), 3, direction);
            pipeline.Post((request.DataRequestId, request));
            Assert.True(results.TryTake(out var result, TimeSpan.FromSeconds(10)), "no result");
            var values = result.Results.Single().Value.Result;
            return values.Data.Take(values.SampleCount).ToArray();
        }

        // vCar: 10 Hz, value = sample index; three from 2 s on are 20 to 22, three before it 17 to 19.
        Assert.Equal(new[] { 20.0, 21, 22 }, Samples(SampleDirection.Next));
        // Next includes the sample at the start time, 20, while Previous stops just before it,
        // giving 17 to 19 rather than 18 to 20.
        Assert.Equal(new[] { 17.0, 18, 19 }, Samples(SampleDirection.Previous));
    }

    [Theory]
    // vCar: 10 Hz, value = sample index; lap 2 (from 5 s, the last) holds 50 to 99, lap 1 (closed by lap 2) 0 to 49.
    [InlineData(6_500_000_000L, 50, 99, 74.5)]
    [InlineData(2_500_000_000L, 0, 49, 24.5)]
    public async Task StatisticsForTheTimebaseTheLapUnderThePointAndTheSessionComeFromTheSessionsValues(long point, double lapMinimum, double lapMaximum, double lapMean)
    {
        var provider = await DisplayOfVCarAsync();
        var set = provider.ParameterSetControllers.Single();
        var composite = provider.CompositeSessionContainerController.PrimaryCompositeSession;
        // The timebase 6 s to 6.9 s holds 60 to 69.
        composite.SetPoint(SessionFiles.Start + point);
        composite.SetTimebase(SessionFiles.Start + 6_000_000_000L, SessionFiles.Start + 6_900_000_000L);
        using var controller = ProgramServices.Resolve<IStatisticsControllerFactory>().Create();
        controller.ShouldUpdate = true;
        // One registration per level gives three entries in the primary parameter's Statistics
        // once all are back, keyed by level.
        controller.RegisterForStatistics(set.ParameterControllers, StatisticLevel.Chunk);
        controller.RegisterForStatistics(set.ParameterControllers, StatisticLevel.Lap);
        controller.RegisterForStatistics(set.ParameterControllers, StatisticLevel.Session);
        var completed = new TaskCompletionSource();
        // The update loop may send the three requests in more than one batch.
        controller.StatisticsRequestCompleted += (_, _) =>
        {
            // Checking the count rather than completing on the first event waits until the last
            // batch has stored its level.
            if (set.Primary.Statistics.Count == 3)
            {
                completed.TrySetResult();
            }
        };

        controller.RefreshDataStatistics(composite, null, set, false);

        await completed.Task.WaitAsync(TimeSpan.FromSeconds(10));
        var results = set.Primary.Statistics;
        // Each mean is the midpoint of a run of consecutive values: (60 + 69) / 2 = 64.5 for the
        // chunk, (0 + 99) / 2 = 49.5 for the session, and likewise 74.5 and 24.5 for the two laps.
        Assert.Equal((60, 69, 64.5), (results[StatisticLevel.Chunk].Minimum, results[StatisticLevel.Chunk].Maximum, results[StatisticLevel.Chunk].Mean));
        Assert.Equal((lapMinimum, lapMaximum, lapMean), (results[StatisticLevel.Lap].Minimum, results[StatisticLevel.Lap].Maximum, results[StatisticLevel.Lap].Mean));
        Assert.Equal((0, 99, 49.5), (results[StatisticLevel.Session].Minimum, results[StatisticLevel.Session].Maximum, results[StatisticLevel.Session].Mean));
    }

    [Fact]
    public async Task ASetForAParameterTheSessionDoesNotHoldCompletesItsRefreshWithoutData()
    {
        var provider = await DisplayOfVCarAsync();
        // The set is added for a parameter the session lacks, so it reports not available before
        // any refresh.
        var set = provider.AddParameterSet(new ParameterSetModel { Identifier = "nGear:Chassis", Name = "nGear", ApplicationName = "Chassis" });
        Assert.False(set.IsAvailable);
        var completed = new TaskCompletionSource<AsyncCompletedEventArgs>();
        set.RefreshCompleted += (_, e) => completed.TrySetResult(e);

        // Even with no data to fetch, the refresh raises RefreshCompleted, returning the "task"
        // user state with a null Error.
        set.RefreshAsync(provider.CompositeSessionContainerController.Key, false, DataRequestFlags.None, "task");

        var args = await completed.Task.WaitAsync(TimeSpan.FromSeconds(5));
        Assert.Equal(("task", (Exception)null), (args.UserState, args.Error));
    }

    [Fact]
    public async Task NoDataAccessIsMadeForAParameterTheSessionDoesNotHoldAndTheFailureIsKept()
    {
        var composite = await ProgramServices.LoadFileAsync(SessionFiles.Write(SessionFiles.NewFolder()).File);
        var pdas = ProgramServices.Resolve<IPdaService>();

        // Asking for a parameter the session lacks returns null and marks that key and identifier
        // as in error, while a parameter the session holds stays clear.
        Assert.Null(pdas.GetCompositePda(composite.Key, "nGear:Chassis"));
        Assert.True(pdas.IsInError(composite.Key, "nGear:Chassis"));
        Assert.False(pdas.IsInError(composite.Key, "vCar:Chassis"));
    }

    [Fact]
    public void SessionDetailsDataForTwoSessionsKeepsEachSessionsOwnStatuses()
    {
        // The first session covers the whole range 0 to 1000; the second starts at 500.
        var times = new Dictionary<CompositeSessionKey, long> { { CompositeSessionKey.NewKey(), 0 }, { CompositeSessionKey.NewKey(), 500 } };
        // The fake answers each GetCompositeSessionContainerController call with a container of
        // one session, whose start time is looked up by the key passed in and whose end is 1000
        // for both.
        var sessions = Fake<ISessionService>.Create().Answer("GetCompositeSessionContainerController", args =>
        {
            var session = Fake<ICompositeSessionController>.Create().Answer("StartTime", times[(CompositeSessionKey)args[0]]).Answer("EndTime", 1000L);
            return Fake<ICompositeSessionContainerController>.Create().Answer("CompositeSessions", new[] { session.Object }).Object;
        });
        // One parameter controller per session key, so the set spans both sessions.
        var controllers = times.Keys.Select(key => Fake<IParameterController>.Create().Answer("CompositeSessionKey", key).Object).ToList();
        var set = Fake<IParameterSetController>.Create().Answer("ApplicationName", "Session Details").Answer("IsAvailable", true).Answer("AvailableParameterControllers", controllers);
        var request = new CompositeDataRequest(Guid.NewGuid(), default, false, null, null) { ParameterSet = set.Object, DataRange = new DataRange(0, 1000), DesiredInterval = 100 };

        // The workflow is built with null dependencies, so the result rests only on the request
        // and the fake session service.
        var results = new CompositeDataWorkflow(null, null).RetrieveData(request, sessions.Object).Results;

        // The two sessions differ only in start time, so different statuses at the same index show
        // each result was worked out against its own session rather than a shared one.
        var statuses = times.Keys.Select(key => results[key].Result.DataStatus[1]).ToArray();
        Assert.Equal(new[] { DataStatusType.CanNotFillRequest, DataStatusType.BeforeSessionStart }, statuses);
    }

    /// <summary>A provider set up as a display sets up its own, on the loaded session's set, holding vCar.</summary>
    internal static async Task<IParameterSetProvider> DisplayOfVCarAsync()
    {
        // Each call writes a session file into a new folder and loads it, so each test gets its
        // own composite key.
        var composite = await ProgramServices.LoadFileAsync(SessionFiles.Write(SessionFiles.NewFolder()).File);
        var provider = ProgramServices.Resolve<IParameterSetProvider>();
        provider.Initialise(new ScopeIdentity(Guid.NewGuid().ToString()), null, null);
        provider.MaximumNumberOfParameters = 10;
        provider.CompositeSessionContainerController = ProgramServices.Resolve<ISessionService>().GetCompositeSessionContainerController(composite.Key);
        // The assertion catches a null from AddParameter here, before any test reads
        // ParameterSetControllers.Single().
        Assert.NotNull(provider.AddParameter(composite.GetParameterByIdentifier("vCar:Chassis")));
        return provider;
    }
}
