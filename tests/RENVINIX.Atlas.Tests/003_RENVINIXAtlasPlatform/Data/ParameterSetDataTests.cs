namespace RENVINIX.Atlas.Tests.Platform.Data;

using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Core;
using RENVINIX.Atlas.Api.Data;
using RENVINIX.Atlas.Api.Data.Parameters;
using RENVINIX.Atlas.Api.Data.Sessions;

/// <summary>Parameter data through the parameter set provider, as a display asks for it.</summary>
public class ParameterSetDataTests
{
    [Fact]
    public async Task AProvidersSetGetsItsDataForARangeAsTheSessionHoldsIt()
    {
        var provider = await DisplayOfVCarAsync();
        var controller = provider.ParameterSetControllers.Single().Primary;
        var changed = new TaskCompletionSource();
        controller.DataResultChanged += (_, _) => changed.TrySetResult();

        // vCar: 10 Hz, value = sample index; 2 s to 3 s in ten samples holds samples 20 to 29.
        var range = new DataRange(SessionFiles.Start + 2_000_000_000L, SessionFiles.Start + 3_000_000_000L, 10);
        provider.RefreshCompositeData(provider.CompositeSessionContainerController.Key, range, range.Start, 10, range.SampleInterval, false);

        await changed.Task.WaitAsync(TimeSpan.FromSeconds(10));
        var values = controller.GetDataResultLocked().Result;
        Assert.Equal(Enumerable.Range(20, 10).Select(i => (double)i), values.Data.Take(values.SampleCount));
    }

    [Fact]
    public async Task AProvidersSetGetsTheSamplesAfterAPointAndItsParameterThoseBefore()
    {
        var provider = await DisplayOfVCarAsync();
        var controller = provider.ParameterSetControllers.Single().Primary;
        var changed = new TaskCompletionSource();
        controller.SampleDataResultChanged += (_, _) => changed.TrySetResult();

        // The next samples from 2 s up to 2.5 s; then, from the point at 2 s, the three before it.
        var range = new DataRange(SessionFiles.Start + 2_000_000_000L, SessionFiles.Start + 2_500_000_000L);
        provider.RefreshCompositeSampleData(provider.CompositeSessionContainerController.Key, range, range.Start, 0, false);

        await changed.Task.WaitAsync(TimeSpan.FromSeconds(10));
        var next = controller.GetSampleDataResultLocked().Result;
        Assert.Equal(Enumerable.Range(20, 6).Select(i => (double)i), next.Data.Take(next.SampleCount));
        var previous = controller.GetSample(SampleDirection.Previous, false, 3).Result;
        Assert.Equal(new[] { 17.0, 18, 19 }, previous.Data.Take(previous.SampleCount));
    }

    /// <summary>A provider set up as a display sets up its own, on the loaded session's set, holding vCar.</summary>
    internal static async Task<IParameterSetProvider> DisplayOfVCarAsync()
    {
        var composite = await ProgramServices.LoadFileAsync(SessionFiles.Write(SessionFiles.NewFolder()).File);
        var provider = ProgramServices.Resolve<IParameterSetProvider>();
        provider.Initialise(new ScopeIdentity(Guid.NewGuid().ToString()), null, null);
        provider.MaximumNumberOfParameters = 10;
        provider.CompositeSessionContainerController = ProgramServices.Resolve<ISessionService>().GetCompositeSessionContainerController(composite.Key);
        Assert.NotNull(provider.AddParameter(composite.GetParameterByIdentifier("vCar:Chassis")));
        return provider;
    }
}
