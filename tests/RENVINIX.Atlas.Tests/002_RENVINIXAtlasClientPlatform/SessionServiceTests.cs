/*
 * Checks the session service's parameter lookups for add-ins. For a loaded file it lists the
 * parameters with their description, units, maximum and channel kind, and counts them. For a key
 * that was never loaded it returns null and a count of -1.
 */
using RENVINIX.Atlas.Client.Platform.Sessions;
using RENVINIX.Atlas.Tests.Platform.Data;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Tests.ClientPlatform;

public class SessionServiceTests
{
    [Fact]
    public async Task ALoadedCompositeSessionsParametersAreListedForAddIns()
    {
        var composite = await ProgramServices.LoadFileAsync(SessionFiles.Write(SessionFiles.NewFolder()).File);
        var sessions = ProgramServices.Resolve<ISessionService>();

        var parameters = sessions.GetParameters(composite.Key);

        // The count must equal the length of the listed parameters.
        Assert.Equal(parameters.Count, sessions.GetParametersCount(composite.Key));
        var speed = Assert.Single(parameters, p => p.Identifier == "vCar");
        Assert.Equal(("Car speed", "kph", 400.0), (speed.Description, speed.Units, speed.Maximum));
        // vCar's only channel is row data: a slow row, and no virtual parameter.
        Assert.True(speed.IsSlowRow);
        Assert.False(speed.IsVirtual);
        // The qualified identifier is looked up directly, unlike the bare "vCar" matched in the
        // list.
        Assert.Equal("Engine speed", sessions.GetParameter(composite.Key, "nEngine:Chassis").Description);
    }

    [Fact]
    public void ACompositeSessionThatIsNotLoadedHasNoParameters()
    {
        var sessions = ProgramServices.Resolve<ISessionService>();

        // NewKey gives a fresh key, so no session is loaded under it.
        Assert.Null(sessions.GetParameters(CompositeSessionKey.NewKey()));
        Assert.Equal(-1, sessions.GetParametersCount(CompositeSessionKey.NewKey()));
    }
}
