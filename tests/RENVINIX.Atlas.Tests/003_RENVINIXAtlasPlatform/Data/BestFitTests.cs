namespace RENVINIX.Atlas.Tests.Platform.Data;

using RENVINIX.Atlas.Api.Data.BestFit;

public class BestFitTests
{
    [Fact]
    public void TheBestFitTakesTheLowestOrderThatFitsWell()
    {
        var fit = ProgramServices.Resolve<IBestFitFactory>().Create();
        foreach (var x in Enumerable.Range(-3, 7))
        {
            fit.AddSample(x, (x * x) + 1);
        }

        // A straight line explains none of a parabola, so the second order is taken.
        var result = fit.Compute();
        Assert.Equal(2, result.Order);
        Assert.Equal(new[] { 1.0, 0.0, 1.0 }, result.Coefficients.Select(c => Math.Round(c, 9)));
        Assert.Equal(1.0, result.GoodnessOfFit, 9);
        Assert.Equal(0.0, fit.Compute(1).GoodnessOfFit, 9);
    }
}
