/*
 * Checks that the session service switches a loaded composite session's compare mode to Fastest
 * and then to Overlay. After each call the mode is read back from the controller.
 */
namespace RENVINIX.Atlas.Tests.Platform.Data;

using RENVINIX.Atlas.Api.Data.Sessions;

public class CompareSetTests
{
    [Fact]
    public async Task ACompareSetSwitchesToFastestLapAndToOverlay()
    {
        var (file, key) = SessionFiles.Write(SessionFiles.NewFolder());
        var composite = await ProgramServices.LoadFileAsync(file);
        var sessions = ProgramServices.Resolve<ISessionService>();

        // The container and the session are named by their instance identifiers, and each call
        // carries the written session's key.
        sessions.SetSessionCompareMode(composite.CompositeSessionContainerInstanceIdentifier, composite.InstanceIdentifier, SessionCompareMode.Fastest, key, 0);
        Assert.Equal(SessionCompareMode.Fastest, composite.SessionCompareMode);
        sessions.SetSessionCompareMode(composite.CompositeSessionContainerInstanceIdentifier, composite.InstanceIdentifier, SessionCompareMode.Overlay, key, 0);
        Assert.Equal(SessionCompareMode.Overlay, composite.SessionCompareMode);
    }
}
