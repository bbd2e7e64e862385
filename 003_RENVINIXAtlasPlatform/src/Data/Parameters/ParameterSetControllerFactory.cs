/*
 * Builds ParameterSetController instances by combining per-call values with services injected
 * once: the logger, data range factory, parameter data repository, invalidate throttle factory and
 * signal bus. Every controller it creates therefore shares those same service instances.
 */
using System.Diagnostics.CodeAnalysis;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Core;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Data;
using RENVINIX.Atlas.Api.Data.Parameters;
using RENVINIX.Atlas.Api.Model;
using RENVINIX.Atlas.Platform.Controllers;
using RENVINIX.Atlas.Platform.Interfaces.Data;
using RENVINIX.Atlas.Platform.Interfaces.Data.Parameters;

namespace RENVINIX.Atlas.Platform.Data.Parameters
{
    [ExcludeFromCodeCoverage]
    internal sealed class ParameterSetControllerFactory : IParameterSetControllerFactory
    {
        private readonly IDataRangeFactory dataRangeFactory;
        private readonly IInvalidateThrottleFactory invalidateThrottleFactory;
        private readonly ILogger logger;
        private readonly IParameterDataRepository parameterDataRepository;
        private readonly ISignalBus signalBus;

        /// <summary>
        /// References are stored as given and handed unchanged to every controller.
        /// </summary>
        public ParameterSetControllerFactory(
            ILogger logger,
            IDataRangeFactory dataRangeFactory,
            IParameterDataRepository parameterDataRepository,
            IInvalidateThrottleFactory invalidateThrottleFactory,
            ISignalBus signalBus
           )
        {
            this.logger = logger;
            this.dataRangeFactory = dataRangeFactory;
            this.parameterDataRepository = parameterDataRepository;
            this.invalidateThrottleFactory = invalidateThrottleFactory;
            this.signalBus = signalBus;
        }

        /// <summary>
        /// Each call constructs a new controller; nothing is cached or tracked here. The optional
        /// arguments default to no model, shown in the browser, and requiring a color, and are
        /// forwarded as they are.
        /// </summary>
        public IParameterSetController Create(
            string identifier,
            string name,
            string applicationName,
            IScopeIdentity parentScopeIdentity,
            IParameterColorProvider parameterColorProvider,
            AtlasColor defaultColor,
            ParameterSetModel parameterSetModel = null,
            bool showInBrowser = true,
            bool requiresColor = true)
        {
            // Arguments are positional and interleave per-call values with injected services in
            // the order the controller constructor declares them. Their order must be kept when
            // either signature changes.
            return new ParameterSetController(
                identifier,
                name,
                applicationName,
                logger,
                dataRangeFactory,
                parameterDataRepository,
                invalidateThrottleFactory,
                parentScopeIdentity,
                signalBus,
                parameterColorProvider,
                defaultColor,
                parameterSetModel,
                showInBrowser,
                requiresColor);
        }
    }
}
