/*
 * Checks that disposing the program's container completes while the session manager adapter
 * reports it was never initialised.
 */
using RENVINIX.Atlas.Platform.Interfaces.Data.Adapters;

namespace RENVINIX.Atlas.Tests.ClientPlatform;

public class ShutdownTests
{
    [Fact]
    public void TheProgramContainerDisposesWhenTheSessionEngineNeverStarted()
    {
        var container = new ClientContainer();
        Assert.False(container.Resolve<ISessionManagerAdapter>().IsInitialised);

        // The test passes if Dispose does not throw.
        container.Dispose();
    }
}
