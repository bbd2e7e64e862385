/*
 * Picks how unresolved parameters are synchronized from a single flag. When true, it builds the
 * first-found strategy and passes it the factory's logger; when false, it returns the strategy
 * that leaves parameters as they are. A new instance is created on every call.
 */
namespace RENVINIX.Atlas.Platform.Data.Parameters
{
    using System.Diagnostics.CodeAnalysis;
    using Api.Diagnostics;

    using Api.Core.Diagnostics;
    [ExcludeFromCodeCoverage]
    internal sealed class SynchronizeUnresolvedParametersStrategyFactory : ISynchronizeUnresolvedParametersStrategyFactory
    {
        private readonly ILogger logger;

        public SynchronizeUnresolvedParametersStrategyFactory(ILogger logger)
        {
            this.logger = logger;
        }

        public ISynchronizeUnresolvedParametersStrategy CreateSynchronizeUnresolvedParametersStrategy(
            bool resolveWithoutAppNameEnabled)
        {
            if (resolveWithoutAppNameEnabled)
            {
                return new SynchronizeUnresolvedParametersUsingFirstFoundParameterStrategy(logger);
            }
            return new DoNotSynchronizeUnresolvedParametersStrategy();
        }
    }
}
