/*
 * Builds statistics controllers from seven services it receives once through its constructor. Each
 * Create call passes the same service instances to a new StatisticsController, so every controller
 * shares them while the factory holds no other state. Nothing is validated here, and any null
 * dependency is passed on unchanged.
 */
using System.Diagnostics.CodeAnalysis;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Data;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Presentation.Configuration;
using RENVINIX.Atlas.Api.Work;
using RENVINIX.Atlas.Platform.Interfaces.Data;

namespace RENVINIX.Atlas.Platform.Data.Request
{
    /// <summary>
    /// The class only stores and forwards references, and this attribute leaves it out of code
    /// coverage measurement.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal sealed class StatisticsControllerFactory : IStatisticsControllerFactory
    {
        private readonly IComponentResolver componentResolver;
        private readonly IGenericXAxisConversionService genericXAxisConversionService;
        private readonly ILogger logger;
        private readonly IParameterDataRepository parameterDataRepository;
        private readonly ISessionService sessionService;
        private readonly IWorkThrottlerFactory workThrottlerFactory;
        private readonly IPerformanceSettingsProvider performanceSettingsProvider;

        /// <summary>
        /// The parameter order differs from both the field order and the argument order in Create.
        /// That argument order must match the StatisticsController constructor.
        /// </summary>
        public StatisticsControllerFactory(IComponentResolver componentResolver, IParameterDataRepository parameterDataRepository, ISessionService sessionService,
                                           ILogger logger, IWorkThrottlerFactory workThrottlerFactory, IPerformanceSettingsProvider performanceSettingsProvider,
                                           IGenericXAxisConversionService genericXAxisConversionService)
        {
            this.componentResolver = componentResolver;
            this.parameterDataRepository = parameterDataRepository;
            this.sessionService = sessionService;
            this.logger = logger;
            this.workThrottlerFactory = workThrottlerFactory;
            this.performanceSettingsProvider = performanceSettingsProvider;
            this.genericXAxisConversionService = genericXAxisConversionService;
        }

        /// <summary>
        /// Returns a new controller on each call, never a cached one.
        /// </summary>
        public IStatisticsController Create()
        {
            return new StatisticsController(componentResolver, parameterDataRepository, sessionService, logger, workThrottlerFactory, performanceSettingsProvider, genericXAxisConversionService);
        }
    }
}
