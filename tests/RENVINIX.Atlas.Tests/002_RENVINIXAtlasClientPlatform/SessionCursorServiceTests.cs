/*
 * Checks that the cursor service moves a composite session's cursor both through the session
 * object an add-in holds and through the session's key. It also checks that a cursor placed
 * outside the visible time window moves the window so that it is centred on the cursor. Both tests
 * write and load a fresh session file, then build the composite session an add-in would receive
 * from its controller.
 */
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Client.Platform.Factories;
using RENVINIX.Atlas.Client.Platform.Sessions;
using RENVINIX.Atlas.Tests.Platform.Data;

namespace RENVINIX.Atlas.Tests.ClientPlatform;

public class SessionCursorServiceTests
{
    [Fact]
    public async Task AnAddInMovesTheCursorOfACompositeSession()
    {
        var (controller, session) = await LoadAsync();
        var cursor = ProgramServices.Resolve<ISessionCursorService>();

        // Times are nanoseconds, so this is 3 s after the file's start.
        cursor.MoveCursor(session, SessionFiles.Start + 3_000_000_000L);
        Assert.Equal(SessionFiles.Start + 3_000_000_000L, session.CursorPoint);

        // Moving by key has to reach the same controller, so the result is read from
        // controller.Point.
        cursor.MoveCursor(session.Key, SessionFiles.Start + 4_000_000_000L);
        Assert.Equal(SessionFiles.Start + 4_000_000_000L, controller.Point);
    }

    [Fact]
    public async Task ACursorMovedOutsideTheWindowBringsTheWindowRoundIt()
    {
        var (controller, session) = await LoadAsync();
        // This gives a 1 s window from Start to Start + 1 s, and the cursor at 5 s lies outside
        // it.
        controller.SetTimebase(SessionFiles.Start, SessionFiles.Start + 1_000_000_000L);

        ProgramServices.Resolve<ISessionCursorService>().MoveCursor(session, SessionFiles.Start + 5_000_000_000L);

        // The window keeps its 1 s width and is centred on the cursor: 5 s ± 0.5 s gives 4.5 s to
        // 5.5 s.
        Assert.Equal((SessionFiles.Start + 4_500_000_000L, SessionFiles.Start + 5_500_000_000L), (session.TimebaseRange.Start, session.TimebaseRange.End));
    }

    /// <summary>Loads a session file; its composite session as the display envelope hands it to an add-in when it loads.</summary>
    private static async Task<(ICompositeSessionController Controller, ICompositeSession Session)> LoadAsync()
    {
        var controller = await ProgramServices.LoadFileAsync(SessionFiles.Write(SessionFiles.NewFolder()).File);
        // Finds the container whose composite sessions include the loaded controller; Single
        // throws unless exactly one matches.
        var set = ProgramServices.Resolve<RENVINIX.Atlas.Api.Data.Sessions.ISessionService>().CompositeSessionContainerControllers.Single(c => c.CompositeSessions.Contains(controller));
        // Wraps the controller in the event args an add-in gets on load and takes the composite
        // session out of them.
        return (controller, ProgramServices.Resolve<IClientSessionFactory>().CreateCompositeSessionEventArgs(controller, set).CompositeSession);
    }
}
