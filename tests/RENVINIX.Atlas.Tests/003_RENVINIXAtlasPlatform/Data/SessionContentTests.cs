/*
 * Checks what a written session file shows once it is loaded through the program: its parameters,
 * groups and conversion, and its laps and events.
 */
namespace RENVINIX.Atlas.Tests.Platform.Data;

public class SessionContentTests
{
    [Fact]
    public async Task ALoadedSessionListsItsParametersGroupsAndConversions()
    {
        var composite = await ProgramServices.LoadFileAsync(SessionFiles.Write(SessionFiles.NewFolder()).File);
        var session = composite.SessionControllers.Single();
        // Asks for the parameters not yet loaded before they are listed.
        session.LoadRemainingParameters();

        Assert.Equal(new[] { "nEngine:Chassis", "vCar:Chassis" }, session.Parameters.Select(p => p.Identifier).Where(i => i.EndsWith(":Chassis")).OrderBy(i => i));
        var speed = session.GetParameter("vCar:Chassis");
        Assert.Equal("Car speed", speed.Description);
        Assert.Equal("kph", speed.Conversion.Units);
        var chassis = Assert.Single(session.ParameterGroups, g => g.Identifier == "Chassis");
        Assert.Equal(new[] { "Speeds" }, chassis.ParameterGroups.Select(g => g.Identifier));
    }

    [Fact]
    public async Task ALoadedSessionHasItsLapsAndEvents()
    {
        var composite = await ProgramServices.LoadFileAsync(SessionFiles.Write(SessionFiles.NewFolder()).File);
        var session = composite.SessionControllers.Single();

        // Lap one ends one nanosecond before lap two starts, and lap two ends at End, the last
        // sample; a missing end time would show as 0.
        Assert.Equal(new[] { (SessionFiles.Start, SessionFiles.LapTwoStart - 1), (SessionFiles.LapTwoStart, SessionFiles.End) }, session.Laps.Select(l => (l.StartTime, l.EndTime ?? 0)));
        // The events are synced from the session before they are read.
        session.SyncEventsWithSession();
        Assert.Equal(new[] { SessionFiles.Start + 2 * 1_000_000_000L, SessionFiles.Start + 7 * 1_000_000_000L }, session.Events.Select(e => e.Timestamp));
        Assert.All(session.Events, e => Assert.Equal("Chassis", e.GroupName));
    }
}
