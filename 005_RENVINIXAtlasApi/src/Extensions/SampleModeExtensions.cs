/*
 * Maps MaximumToMinimum and MinimumToMaximum to MultipleSamples, and every other SampleMode value
 * to SingleSample.
 */
using RENVINIX.Atlas.Api.Data.Sessions;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Api.Extensions
{
    public static class SampleModeExtensions
    {
        public static DataResultMode ToDataResultMode(this SampleMode sampleMode)
        {
            return sampleMode == SampleMode.MaximumToMinimum || sampleMode == SampleMode.MinimumToMaximum
                ? DataResultMode.MultipleSamples
                : DataResultMode.SingleSample;
        }
    }
}
