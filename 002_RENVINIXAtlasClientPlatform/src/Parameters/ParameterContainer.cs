/*
 * Presents a parameter set controller as an IParameterContainer. Name, identifiers and color
 * forward to the controller, while the parameter list is turned into IParameter objects by the
 * injected instance registry.
 */
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Core;
using RENVINIX.Atlas.Api.Data.Parameters;
using RENVINIX.Atlas.Client.Platform.Factories;
using System;
using System.Collections.Generic;

namespace RENVINIX.Atlas.Client.Platform.Parameters
{
    internal sealed class ParameterContainer : IParameterContainer
    {
        private readonly IParameterInstanceRegistry parameterInstanceRegistry;

        public ParameterContainer(IParameterSetController parameterSetController,IParameterInstanceRegistry parameterInstanceRegistry)
        {
            this.ParameterSetController = parameterSetController;
            this.parameterInstanceRegistry = parameterInstanceRegistry;
        }

        public string Identifier => ParameterSetController.Identifier;

        public Guid InstanceIdentifier => ParameterSetController.InstanceIdentifier;

        public string Name => ParameterSetController.Name;

        /// <summary>
        /// Each read calls the registry again with the set's current parameter controllers, so two
        /// reads can return different lists if the set changes between them.
        /// </summary>
        public IReadOnlyList<IParameter> Parameters => this.parameterInstanceRegistry.GetParameters(ParameterSetController.ParameterControllers);

        public AtlasColor Color => this.ParameterSetController.Color;

        internal IParameterSetController ParameterSetController { get; }
    }
}
