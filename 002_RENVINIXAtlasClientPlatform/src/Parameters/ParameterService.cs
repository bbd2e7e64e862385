/*
 * Exposes parameter containers and parameters by asking the instance registry to wrap the
 * controllers the parameter set provider holds at the time of each property read. AddParameter
 * looks an identifier up in the primary composite session and hands the matching parameter to the
 * provider.
 */
using RENVINIX.Atlas.Api.Data.Parameters;
using RENVINIX.Atlas.Client.Platform.Factories;
using System.Collections.Generic;

namespace RENVINIX.Atlas.Client.Platform.Parameters
{
    internal class ParameterService : IParameterService
    {
        private readonly IParameterInstanceRegistry parameterInstanceRegistry;
        private readonly IParameterSetProvider parameterSetProvider;

        public ParameterService(IParameterSetProvider parameterSetProvider, IParameterInstanceRegistry parameterInstanceRegistry)
        {
            this.parameterSetProvider = parameterSetProvider;
            this.parameterInstanceRegistry = parameterInstanceRegistry;
        }

        public IReadOnlyList<IParameterContainer> ParameterContainers => this.parameterInstanceRegistry.GetParameterContainers(this.parameterSetProvider.ParameterSetControllers);

        /// <summary>
        /// Public but not declared on IParameterService, so it is reachable only through this
        /// class.
        /// </summary>
        public IReadOnlyList<IParameter> Parameters => this.parameterInstanceRegistry.GetParameters(this.parameterSetProvider.AvailableParameterControllers);

        public IReadOnlyList<IParameter> PrimaryParameters => this.parameterInstanceRegistry.GetParameters(this.parameterSetProvider.AvailablePrimaryParameterControllers);

        /// <summary>
        /// Does nothing, without error, when no primary composite session exists or that session
        /// has no parameter with this identifier.
        /// </summary>
        public void AddParameter(string identifier)
        {
            var primaryCompositeSession = this.parameterSetProvider.CompositeSessionContainerController.PrimaryCompositeSession;
            if(primaryCompositeSession == null)
            {
                return;
            }

            if(!primaryCompositeSession.ParametersByIdentifier.TryGetValue(identifier, out var parameter))
            {
                return;
            }

            this.parameterSetProvider.AddParameter(parameter);
        }
    }
}
