/*
 * Builds parameter controllers. The services injected at construction are shared by every
 * controller this factory makes, and each call supplies the parameter-specific arguments. Each
 * Create call returns a new controller and nothing is cached, so two calls for the same parameter
 * yield two independent controllers. The class is excluded from code coverage measurement.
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
using RENVINIX.Atlas.Platform.Interfaces;
using RENVINIX.Atlas.Platform.Interfaces.Data;

namespace RENVINIX.Atlas.Platform.Data.Parameters
{
    [ExcludeFromCodeCoverage]
    sealed class ParameterControllerFactory : IParameterControllerFactory
    {
        readonly IDataRangeFactory dataRangeFactory;
        readonly IDataRepository dataRepository;
        readonly IDataValueFormattingService dataValueFormattingService;
        readonly IFormatStringConverter formatStringConverter;
        readonly IInvalidateThrottleFactory invalidateThrottleFactory;
        readonly ILogger logger;
        readonly IParameterDataRepository parameterDataRepository;
        readonly ISignalBus signalBus;

        /// <summary>
        /// Stores the services as given; only Create reads them.
        /// </summary>
        public ParameterControllerFactory(ILogger logger, IFormatStringConverter formatStringConverter, IDataValueFormattingService dataValueFormattingService,
            IInvalidateThrottleFactory invalidateThrottleFactory, IParameterDataRepository parameterDataRepository, IDataRangeFactory dataRangeFactory, ISignalBus signalBus,
            IDataRepository dataRepository)
        {
            this.logger = logger;
            this.formatStringConverter = formatStringConverter;
            this.dataValueFormattingService = dataValueFormattingService;
            this.invalidateThrottleFactory = invalidateThrottleFactory;
            this.parameterDataRepository = parameterDataRepository;
            this.dataRangeFactory = dataRangeFactory;
            this.signalBus = signalBus;
            this.dataRepository = dataRepository;
        }


        /// <summary>
        /// Passes the stored services first, then the call's parameter, parent scope, model
        /// controller, default color, workbook and parameter model, in the order the
        /// ParameterController constructor takes them.
        /// </summary>
        public IParameterController Create(IParameter parameter, IScopeIdentity parentScopeIdentity, IModelController modelController, AtlasColor defaultColor, Workbook workbook, ParameterModel parameterModel, IParameterSetController parameterSetController)
        {
            return new ParameterController(logger, signalBus, parameter, parameterDataRepository, dataRepository, dataRangeFactory, dataValueFormattingService, formatStringConverter, invalidateThrottleFactory,
                parentScopeIdentity, modelController, defaultColor, workbook, parameterModel);
        }
    }
}
