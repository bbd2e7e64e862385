/*
 * Read-only wrapper over one PolyfitResult: coefficients, correlation coefficient and order are
 * read from its Function, while goodness of fit comes from the result itself. Nothing is stored
 * here; each property reads the wrapped result on every access.
 */
using RENVINIX.Atlas.Api.Data.BestFit;
using MESL.SqlRace.Domain.Functions.Processors.BestFit;

namespace RENVINIX.Atlas.Platform.Data.BestFit
{
    internal sealed class BestFitResult : IBestFitResult
    {
        readonly PolyfitResult result;

        public BestFitResult(PolyfitResult result)
        {
            this.result = result;
        }

        public double[] Coefficients
        {
            get { return result.Function.Coefficients; }
        }

        public double CorrelationCoefficient
        {
            get { return result.Function.CorrelationCoefficient; }
        }

        public double GoodnessOfFit
        {
            get { return result.GoodnessOfFit; }
        }

        public int Order
        {
            get { return result.Function.Order; }
        }
    }
}
