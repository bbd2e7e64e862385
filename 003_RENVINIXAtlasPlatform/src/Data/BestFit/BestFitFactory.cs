/*
 * Each Create returns a new BestFit, so callers never share samples.
 */
using RENVINIX.Atlas.Api.Data.BestFit;

namespace RENVINIX.Atlas.Platform.Data.BestFit
{
    internal sealed class BestFitFactory : IBestFitFactory
    {
        public IBestFit Create()
        {
            return new BestFit();
        }
    }
}
