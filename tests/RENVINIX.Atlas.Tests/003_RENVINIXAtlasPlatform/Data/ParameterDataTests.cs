/*
 * Loads a new session and reads vCar:Chassis through the composite parameter data access for a
 * one-second window, checking values and timestamps.
 */
namespace RENVINIX.Atlas.Tests.Platform.Data;

using RENVINIX.Atlas.Api.Data.ParameterDataAccess;

public class ParameterDataTests
{
    [Fact]
    public async Task ALoadedSessionGivesAParametersSamplesForARangeAsWritten()
    {
        var composite = await ProgramServices.LoadFileAsync(SessionFiles.Write(SessionFiles.NewFolder()).File);
        var pda = ProgramServices.Resolve<IPdaService>().GetCompositePda(composite.Key, "vCar:Chassis");
        Assert.NotNull(pda);

        // vCar: 10 Hz, value = sample index; 2 s to 3 s (end excluded) holds samples 20 to 29.
        var values = pda.GetSamples(100, SessionFiles.Start + 2_000_000_000L, SessionFiles.Start + 2_900_000_000L);
        // A 2.9 s end puts the last sample, 29, at the end, since samples are 100 ms apart.
        Assert.Equal(Enumerable.Range(20, 10).Select(i => (double)i), values.Data.Take(values.SampleCount));
        // Sample i sits at Start + i × 100 ms, so index 20 is at Start + 2 s.
        Assert.Equal(Enumerable.Range(20, 10).Select(i => SessionFiles.Start + i * 100_000_000L), values.Timestamp.Take(values.SampleCount));
    }
}
