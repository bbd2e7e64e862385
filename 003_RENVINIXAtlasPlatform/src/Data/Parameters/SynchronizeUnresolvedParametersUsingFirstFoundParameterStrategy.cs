/*
 * Resolves parameter set controllers that are not yet synchronized by matching their parameters on
 * name alone, ignoring application id. For each set whose synchronization check is anything but
 * Synchronized, each parameter controller's name is turned into a long name by the composite
 * session controller. That long name is then looked up in the supplied parameters, and the set
 * tries to synchronize to the parameter it finds. Names that don't resolve or aren't in the
 * dictionary are skipped, and a failed synchronization only logs a warning, so nothing is returned
 * or thrown by this strategy itself.
 */
namespace RENVINIX.Atlas.Platform.Data.Parameters
{
    using System.Collections.Generic;
    using System.Linq;
    using Api.Data.Parameters;
    using Api.Data.Sessions;
    using Api.Diagnostics;

    using Api.Core.Diagnostics;
    internal class SynchronizeUnresolvedParametersUsingFirstFoundParameterStrategy : ISynchronizeUnresolvedParametersStrategy
    {
        private readonly ILogger logger;

        public SynchronizeUnresolvedParametersUsingFirstFoundParameterStrategy(ILogger logger)
        {
            this.logger = logger;
        }

        public void SynchronizedUnresolvedParameters(
            ICompositeSessionController compositeSessionController,
            IReadOnlyDictionary<string, IParameter> parameters,
            Dictionary<string, IList<IParameterSetController>> parameterSetControllersByIdentifier)
        {
            foreach (var parameterSetControllers in
                parameterSetControllersByIdentifier.Values)
            {
                // Sets already reporting Synchronized are left alone, so repeat calls only touch
                // those still unresolved.
                foreach (var parameterSetController in
                    parameterSetControllers.Where(
                        x => x.CheckCurrentParameterSynchronization() !=
                             ParameterSynchronizationType.Synchronized))
                {
                    foreach (var parameterController in
                        parameterSetController.ParameterControllers)
                    {
                        var parameterLongName = 
                            compositeSessionController.GetParameterWithoutConsiderAppId(parameterController.Name);
                        
                        // A null long name means no match without the app id, so this controller
                        // is skipped.
                        if (parameterLongName == null)
                        {
                            continue;
                        }

                        // A missing key leaves foundParameter at its default of null, which the
                        // next check skips.
                        parameters.TryGetValue(parameterLongName, out var foundParameter);

                        if (foundParameter == null)
                        {
                            continue;
                        }

                        // The out controller is not used, and a failure does not stop the loop
                        // over the remaining parameter controllers.
                        if (!parameterSetController.TrySynchroniseParameter(foundParameter, out var
                            synchroniseParameterController))
                        {
                            logger.Warning("Unable to substitute the synchronization parameter");
                        }
                    }
                }
            }
        }
    }
}
