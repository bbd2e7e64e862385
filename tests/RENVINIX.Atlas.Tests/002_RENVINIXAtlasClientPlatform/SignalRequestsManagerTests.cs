using System.Collections.Concurrent;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Data;
using RENVINIX.Atlas.Client.Platform.Data;
using RENVINIX.Atlas.Client.Platform.Data.Signals;
using RENVINIX.Atlas.Platform.Data.Request;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Tests.ClientPlatform;

public class SignalRequestsManagerTests
{
    [Fact]
    public void ARequestForASessionThatIsNotLoadedFailsToItsRequester()
    {
        using var container = new ClientContainer();
        var bus = container.Resolve<ISignalBus>();
        var failed = new BlockingCollection<RequestFailedSignal>();
        var results = new BlockingCollection<DataResultSignal>();
        bus.Subscribe<RequestFailedSignal>(failed.Add);
        bus.Subscribe<DataResultSignal>(results.Add);

        var owner = Guid.NewGuid();
        var requestId = Guid.NewGuid();
        var request = new DataRequest(requestId, new CompositeSessionKey()) { DataRange = new DataRange(0, 1_000_000_000L, 10) };
        bus.Send(new DataRequestSignal(owner, new Request(request, null)));

        Assert.True(failed.TryTake(out var signal, TimeSpan.FromSeconds(5)), "no RequestFailedSignal");
        Assert.Equal(owner, signal.SourceId);
        Assert.Equal(requestId, signal.RequestId);
        Assert.Empty(results);
    }
}
