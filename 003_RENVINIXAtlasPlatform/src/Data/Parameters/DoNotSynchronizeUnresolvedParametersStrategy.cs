namespace RENVINIX.Atlas.Platform.Data.Parameters
{
    using System.Collections.Generic;
    using Api.Data.Parameters;
    using Api.Data.Sessions;

    /// <summary>
    /// Used when resolving without an application name is disabled, so unsynchronized controllers
    /// stay as they are.
    /// </summary>
    internal class DoNotSynchronizeUnresolvedParametersStrategy : ISynchronizeUnresolvedParametersStrategy
    {
        /// <summary>
        ///     Leaves the unresolved parameters unsynchronized.
        /// </summary>
        /// <param name="compositeSessionController">The active <see cref="ICompositeSessionController" />.</param>
        /// <param name="parameters">The resolved unsynchronized parameters</param>
        /// <param name="parameterSetControllersByIdentifier">Unsynchronized parameter set controllers grouped by identifier</param>
        public void SynchronizedUnresolvedParameters(
            ICompositeSessionController compositeSessionController,
            IReadOnlyDictionary<string, IParameter> parameters,
            Dictionary<string, IList<IParameterSetController>> parameterSetControllersByIdentifier)
        {
        }
    }
}
