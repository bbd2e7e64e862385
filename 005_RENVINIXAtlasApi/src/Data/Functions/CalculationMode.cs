/*
 * Lists calculation modes, and only the first three carry Description text for display. Standard
 * aliases EachSamplePoint, so both names equal 0.
 */
using System.ComponentModel;

namespace RENVINIX.Atlas.Api.Data.Functions
{
    public enum CalculationMode
    {
        [Description("Each sample point")]
        EachSamplePoint = 0,

        [Description("Fixed frequency")]
        FixedFrequency = 1,

        [Description("Highest rate")]
        HighestRate = 2,
        // Names other versions use: Standard is EachSamplePoint.
        Standard = EachSamplePoint,
        SummaryCountMatching = 4,
        SummaryCountNotMatching = 5
    }
}
