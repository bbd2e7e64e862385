/*
 * Contract for handling parameter set controllers left unsynchronized, given the composite session
 * controller, the parameters keyed by name and the set controllers grouped by identifier.
 */
namespace RENVINIX.Atlas.Platform.Data.Parameters
{
    using System.Collections.Generic;
    using Api.Data.Parameters;
    using Api.Data.Sessions;

    internal interface ISynchronizeUnresolvedParametersStrategy
    {
        void SynchronizedUnresolvedParameters(
            ICompositeSessionController compositeSessionController,
            IReadOnlyDictionary<string, IParameter> parameters,
            Dictionary<string, IList<IParameterSetController>> parameterSetControllersByIdentifier);
    }
}
