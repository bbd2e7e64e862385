/*
 * Creates new IBestFit instances through one parameterless Create method.
 */
namespace RENVINIX.Atlas.Api.Data.BestFit
{
    public interface IBestFitFactory
    {
        IBestFit Create();
    }
}
