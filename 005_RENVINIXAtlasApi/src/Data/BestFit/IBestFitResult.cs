/*
 * Reports a fit's coefficients array, its order, the correlation coefficient and the goodness of
 * fit.
 */
namespace RENVINIX.Atlas.Api.Data.BestFit
{
    public interface IBestFitResult
    {
        double[] Coefficients { get; }
        double CorrelationCoefficient { get; }
        double GoodnessOfFit { get; }
        int Order { get; }
    }
}
