/*
 * Produces panners: each Create call builds a separate Panner from the timer factory, shutdown
 * registry, default x-axis mapping provider and logger captured at construction. The panners share
 * those service instances but nothing else. Each panner gets its own Guid, its own timer and its
 * own shutdown registration.
 */
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.AxisMapping;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Data.Panning;
using RENVINIX.Atlas.Api.Timers;
using RENVINIX.Atlas.Platform.Interfaces.Data.Panning;
using System.Diagnostics.CodeAnalysis;

namespace RENVINIX.Atlas.Platform.Data.Panning
{
  [ExcludeFromCodeCoverage]
  internal sealed class PannerFactory : IPannerFactory
  {
    private readonly IDefaultXAxisMappingProvider defaultXAxisMappingProvider;
    private readonly IShutdownProcessRegistry shutdownProcessRegistry;
    private readonly ITimerFactory timerFactory;
    private readonly ILogger logger;

    public PannerFactory(ITimerFactory timerFactory,
                         IShutdownProcessRegistry shutdownProcessRegistry,
                         IDefaultXAxisMappingProvider defaultXAxisMappingProvider,
                         ILogger logger)
    {
      this.timerFactory = timerFactory;
      this.shutdownProcessRegistry = shutdownProcessRegistry;
      this.defaultXAxisMappingProvider = defaultXAxisMappingProvider;
      this.logger = logger;
    }

    /// <summary>
    /// The caller owns the returned panner; disposing it detaches its session and removes its
    /// shutdown registration.
    /// </summary>
    public IPanner Create() =>
        new Panner(this.timerFactory, this.shutdownProcessRegistry, this.defaultXAxisMappingProvider, this.logger);
  }
}
