/*
 * Sends data requests over the signal bus and waits for the replies it publishes. A request for a
 * session that is not loaded comes back to its sender as a RequestFailedSignal. Requests for a
 * parameter of a loaded file, whether single or as a display's parameter set, come back with that
 * parameter's values. Each test subscribes before sending and waits on a BlockingCollection with a
 * timeout, so a missing reply fails the test instead of hanging it.
 */
using System.Collections.Concurrent;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Data;
using RENVINIX.Atlas.Client.Platform.Data;
using RENVINIX.Atlas.Client.Platform.Data.Signals;
using RENVINIX.Atlas.Platform.Data.Request;
using SELNEVO.Core;
using RENVINIX.Atlas.Api.Data.Factories;
using RENVINIX.Atlas.Api.Data.Parameters;
using RENVINIX.Atlas.Tests.Platform.Data;

namespace RENVINIX.Atlas.Tests.ClientPlatform;

public class SignalRequestsManagerTests
{
    [Fact]
    public void ARequestForASessionThatIsNotLoadedFailsToItsRequester()
    {
        // No session is loaded in this fresh container, so the request's key names none.
        using var container = new ClientContainer();
        var bus = container.Resolve<ISignalBus>();
        // BlockingCollection lets the test block in TryTake until a signal arrives or the wait
        // runs out.
        var failed = new BlockingCollection<RequestFailedSignal>();
        var results = new BlockingCollection<DataResultSignal>();
        bus.Subscribe<RequestFailedSignal>(failed.Add);
        bus.Subscribe<DataResultSignal>(results.Add);

        var owner = Guid.NewGuid();
        var requestId = Guid.NewGuid();
        // Asks for ten samples over the first second.
        var request = new DataRequest(requestId, new CompositeSessionKey()) { DataRange = new DataRange(0, 1_000_000_000L, 10) };
        bus.Send(new DataRequestSignal(owner, new Request(request, null)));

        // The failure has to carry the sender's id and the request id so the requester can match
        // it.
        Assert.True(failed.TryTake(out var signal, TimeSpan.FromSeconds(5)), "no RequestFailedSignal");
        Assert.Equal(owner, signal.SourceId);
        Assert.Equal(requestId, signal.RequestId);
        // No values may be published for the failed request.
        Assert.Empty(results);
    }

    [Fact]
    public async Task ADataRequestForAParameterOfALoadedSessionIsAnsweredWithItsValues()
    {
        var composite = await ProgramServices.LoadFileAsync(SessionFiles.Write(SessionFiles.NewFolder()).File);
        var bus = ProgramServices.Resolve<ISignalBus>();
        var results = new BlockingCollection<DataResultSignal>();
        // Disposing the subscription at the end stops later results from landing in this test's
        // collection.
        using var subscription = bus.Subscribe<DataResultSignal>(results.Add);

        // Builds a controller for vCar:Chassis from the loaded session, leaving the other
        // arguments null or default.
        var parameter = ProgramServices.Resolve<IParameterControllerFactory>().Create(composite.GetParameterByIdentifier("vCar:Chassis"), null, null, default, null, null, null);
        // The parameter set provider puts the controller in its session, as here.
        parameter.CompositeSessionKey = composite.Key;
        var owner = Guid.NewGuid();
        var requestId = Guid.NewGuid();
        // vCar: 10 Hz, value = sample index; 2 s to 3 s in ten samples holds samples 20 to 29.
        var range = new DataRange(SessionFiles.Start + 2_000_000_000L, SessionFiles.Start + 3_000_000_000L, 10);
        // The request is built from the controller, so it carries the session key set on it.
        var request = ProgramServices.Resolve<IRequestsFactory>().CreateDataRequest(requestId, parameter, range, RENVINIX.Atlas.Api.SampleMode.FirstValue);
        bus.Send(new DataRequestSignal(owner, new Request(request, null)));

        Assert.True(results.TryTake(out var signal, TimeSpan.FromSeconds(10)), "no DataResultSignal");
        Assert.Equal(owner, signal.SourceId);
        var values = signal.Data.ParameterValues;
        // Only the first SampleCount entries of Data are compared, and they must be 20 through 29.
        Assert.Equal(Enumerable.Range(20, 10).Select(i => (double)i), values.Data.Take(values.SampleCount));
    }

    [Fact]
    public async Task ACompositeDataRequestForADisplaysSetIsAnsweredWithItsValues()
    {
        // Uses a display showing vCar and turns its single parameter set into the container the
        // composite request names.
        var provider = await ParameterSetDataTests.DisplayOfVCarAsync();
        var set = ProgramServices.Resolve<RENVINIX.Atlas.Client.Platform.Factories.IParameterInstanceRegistry>().GetParameterContainer(provider.ParameterSetControllers.Single());
        var bus = ProgramServices.Resolve<ISignalBus>();
        var results = new BlockingCollection<CompositeDataResultSignal>();
        using var subscription = bus.Subscribe<CompositeDataResultSignal>(results.Add);

        var owner = Guid.NewGuid();
        // vCar: 10 Hz, value = sample index; 2 s to 3 s in ten samples holds samples 20 to 29.
        var range = new RENVINIX.Atlas.Api.Core.Data.TimeRange(SessionFiles.Start + 2_000_000_000L, SessionFiles.Start + 3_000_000_000L);
        // The request addresses the display's container by key and asks for 10 samples over the 1
        // s range.
        bus.Send(ProgramServices.Resolve<IDataRequestSignalFactory>().CreateCompositeDataRequestSignal(owner, provider.CompositeSessionContainerController.Key, set, range, 10, SampleMode.FirstValue));

        Assert.True(results.TryTake(out var signal, TimeSpan.FromSeconds(10)), "no CompositeDataResultSignal");
        Assert.Equal(owner, signal.SourceId);
        // The set holds one parameter, so there is exactly one result.
        var values = Assert.Single(signal.Data.Results).Value.ParameterValues;
        Assert.Equal(Enumerable.Range(20, 10).Select(i => (double)i), values.Data.Take(values.SampleCount));
    }
}
