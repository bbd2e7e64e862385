/*
 * Contract for choosing an unresolved-parameter synchronization strategy from the
 * resolve-without-app-name flag.
 */
namespace RENVINIX.Atlas.Platform.Data.Parameters
{
    internal interface ISynchronizeUnresolvedParametersStrategyFactory
    {
        ISynchronizeUnresolvedParametersStrategy CreateSynchronizeUnresolvedParametersStrategy(
            bool resolveWithoutAppNameEnabled);
    }
}
