/*
 * Display-facing parameter service. It reads containers and parameters from the parameter set
 * provider, mapped through the instance registry. Container additions go to the session parameter
 * manager, while removals go straight to the provider. Each of the three lists calls the registry
 * afresh on every read. Disposing the service also disposes the session parameter manager it was
 * given.
 */
using System.Collections.Generic;
using RENVINIX.Atlas.Api.Core.System;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Client.Platform.Factories;
using RENVINIX.Atlas.Client.Platform.Parameters;
using RENVINIX.Atlas.Api.Data.Parameters;

namespace RENVINIX.Atlas.Client.Presentation.Services
{
    internal sealed class DisplayParameterService :
        DisposableBase,
        IDisplayParameterService
    {
        private readonly IParameterInstanceRegistry parameterInstanceRegistry;

        private readonly IParameterSetProvider parameterSetProvider;
        private readonly ISessionParameterManager sessionParameterManager;

        public DisplayParameterService(IParameterSetProvider parameterSetProvider, IParameterInstanceRegistry parameterInstanceRegistry, ISessionParameterManager sessionParameterManager)
        {
            this.parameterSetProvider = parameterSetProvider;
            this.parameterInstanceRegistry = parameterInstanceRegistry;
            this.sessionParameterManager = sessionParameterManager;
        }

        /// <summary>
        /// ParameterSetControllers are mapped to containers, while the two parameter lists map the
        /// available and primary controllers.
        /// </summary>
        public IReadOnlyList<IDisplayParameterContainer> ParameterContainers =>
            this.parameterInstanceRegistry.GetParameterContainers(this.parameterSetProvider.ParameterSetControllers);
        public IReadOnlyList<IDisplayParameter> Parameters =>
            this.parameterInstanceRegistry.GetParameters(this.parameterSetProvider.AvailableParameterControllers);
        public IReadOnlyList<IDisplayParameter> PrimaryParameters =>
            this.parameterInstanceRegistry.GetParameters(this.parameterSetProvider.AvailablePrimaryParameterControllers);

        /// <summary>
        /// The manager's result (Added, Pending or Failed) is not passed back. A Pending add
        /// completes later, when the session's parameters change.
        /// </summary>
        public void AddParameterContainer(string identifier, bool allowDuplicate)
        {
            this.sessionParameterManager.AddParameterContainer(identifier, allowDuplicate);
        }

        /// <summary>
        /// Same as passing allowDuplicate false: an identifier that already has a parameter set
        /// controller is skipped.
        /// </summary>
        public void AddParameterContainer(string identifier)
        {
            this.sessionParameterManager.AddParameterContainer(identifier, false);
        }

        /// <summary>
        /// Removal bypasses the session manager, so it does not touch requests still waiting in its
        /// queue.
        /// </summary>
        public bool RemoveParameterContainer(string identifier)
        {
            return this.parameterSetProvider.RemoveParameterSetController(identifier);
        }

        /// <summary>
        /// With SessionParameterManager this removes any ParametersChanged subscription still
        /// waiting for session parameters.
        /// </summary>
        protected override void OnDisposeManagedResources()
        {
            this.sessionParameterManager?.Dispose();
        }
    }
}
