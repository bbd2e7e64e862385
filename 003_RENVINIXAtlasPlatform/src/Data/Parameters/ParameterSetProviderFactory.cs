/*
 * Builds ParameterSetProvider instances from a fixed set of injected services: logger, signal bus,
 * model controller, configuration, parameter and parameter set controller factories, parameter
 * data repository, colour provider, session service and metrics. The constructor only stores these
 * references, and Create passes them through unchanged. As a result, every provider made here
 * shares the same service instances, but each provider is a separate new object.
 */
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Configuration;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Data;
using RENVINIX.Atlas.Api.Data.Parameters;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Diagnostics;
using RENVINIX.Atlas.Platform.Interfaces.Data;
using RENVINIX.Atlas.Platform.Interfaces.Data.Parameters;

namespace RENVINIX.Atlas.Platform.Data.Parameters;

/// <summary>
/// Excluded from coverage measurement; the class holds no logic beyond forwarding its constructor
/// arguments.
/// </summary>
[System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
internal sealed class ParameterSetProviderFactory : IParameterSetProviderFactory
{
  private readonly ILogger logger;
  private readonly IAtlasMetrics metrics;
  private readonly IModelController modelController;
  private readonly IConfigurationService configurationService;
  private readonly IParameterColorProvider parameterColorProvider;
  private readonly IParameterControllerFactory parameterControllerFactory;
  private readonly IParameterDataRepository parameterDataRepository;
  private readonly IParameterSetControllerFactory parameterSetControllerFactory;
  private readonly ISessionService sessionService;
  private readonly ISignalBus signalBus;

  public ParameterSetProviderFactory(
    ILogger logger,
    ISignalBus signalBus,
    IModelController modelController,
    IConfigurationService configurationService,
    IParameterControllerFactory parameterControllerFactory,
    IParameterSetControllerFactory parameterSetControllerFactory,
    IParameterDataRepository parameterDataRepository,
    IParameterColorProvider parameterColorProvider,
    ISessionService sessionService,
    IAtlasMetrics metrics)
  {
    this.logger = logger;
    this.signalBus = signalBus;
    this.modelController = modelController;
    this.configurationService = configurationService;
    this.parameterControllerFactory = parameterControllerFactory;
    this.parameterSetControllerFactory = parameterSetControllerFactory;
    this.parameterDataRepository = parameterDataRepository;
    this.parameterColorProvider = parameterColorProvider;
    this.sessionService = sessionService;
    this.metrics = metrics;
  }

  /// <summary>
  /// Each call returns a fresh provider; nothing here caches or tracks it, so the caller decides
  /// its lifetime.
  /// </summary>
  public IParameterSetProvider Create()
  {
    return new ParameterSetProvider(logger, signalBus, modelController, configurationService,
      parameterControllerFactory, parameterSetControllerFactory, parameterDataRepository, parameterColorProvider,
      sessionService, metrics);
  }
}
