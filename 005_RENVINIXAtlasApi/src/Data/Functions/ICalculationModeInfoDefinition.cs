/*
 * Pairs a CalculationMode with a frequency, both settable by callers.
 */
namespace RENVINIX.Atlas.Api.Data.Functions
{
    public interface ICalculationModeInfoDefinition
    {
        double Frequency { get; set; }
        CalculationMode Mode { get; set; }
    }
}
