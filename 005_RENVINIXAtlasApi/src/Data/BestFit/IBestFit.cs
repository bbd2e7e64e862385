/*
 * Collects x/y pairs through AddSample, reports their number as SampleCount, and turns them into
 * an IBestFitResult through Compute, with or without an explicit order.
 */
namespace RENVINIX.Atlas.Api.Data.BestFit
{
    public interface IBestFit
    {
        double GoodnessAcceptabilityDefault { get; }
        int GoodnessMaxOrderDefault { get; }
        int SampleCount { get; }

        void AddSample(double x, double y);
        void ClearSamples();
        IBestFitResult Compute();
        IBestFitResult Compute(int order);
    }
}
