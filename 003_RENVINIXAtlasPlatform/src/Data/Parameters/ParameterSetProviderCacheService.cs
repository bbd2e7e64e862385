/*
 * Keeps one parameter set provider per scope, keyed by the scope's Identity string in a concurrent
 * dictionary, and lets callers add, look up, list and remove those providers. The constructor
 * subscribes to SessionUnloaded and FunctionRemoved signals on the signal bus and to the session
 * manager's CompositeSessionLoaded event. Each handler passes the notification on to the cached
 * providers. Signal subscriptions are collected in a CompositeDisposable, and the session event
 * handler is detached when the service is disposed. Removing an entry disposes its provider, so
 * the cache owns whatever it drops.
 */
using System.Collections.Concurrent;
using RENVINIX.Atlas.Api.Core;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Core.System;
using RENVINIX.Atlas.Api.Data.Parameters;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Signals;
using RENVINIX.Atlas.Platform.Data.Signals;
using RENVINIX.Atlas.Platform.Interfaces.Data.Sessions;
using System.Reactive.Disposables;

namespace RENVINIX.Atlas.Platform.Data.Parameters;

internal class ParameterSetProviderCacheService
  : DisposableBase,
    IParameterSetProviderCacheService
{
  private readonly ILogger logger;
  /// <summary>
  /// Keyed by IScopeIdentity.Identity; both GetCachedParameterSetProvider overloads and removal
  /// must use that same string for a lookup to find the entry.
  /// </summary>
  private readonly ConcurrentDictionary<string, IParameterSetProvider> parameterSetProviderCache;
  private readonly ISessionManager sessionManager;
  private readonly ISignalBus signalBus;
  /// <summary>
  /// Collects the bus subscriptions so that one Dispose call ends all of them.
  /// </summary>
  private readonly CompositeDisposable signalSubscriptions = new CompositeDisposable();

  public ParameterSetProviderCacheService(ILogger logger, ISignalBus signalBus, ISessionManager sessionManager)
  {
    this.logger = logger;
    this.signalBus = signalBus;
    this.sessionManager = sessionManager;
    parameterSetProviderCache = new ConcurrentDictionary<string, IParameterSetProvider>();
    SubscribeToSignals();
    SubscribeToSessionManagerEvents();
  }

  public void AddParameterSetProviderToCache(IParameterSetProvider parameterSetProvider, IScopeIdentity scopeIdentity)
  {
    try
    {
      // TryAdd keeps the existing provider when the identity is already present, so a second add
      // for the same scope leaves the first provider in place instead of replacing it.
      _ = parameterSetProviderCache.TryAdd(scopeIdentity.Identity, parameterSetProvider);
      logger.Trace("Added ParameterSetProvider for ScopeIdentity: {0}", scopeIdentity.Identity);
    }
    catch (SystemException ex)
    {
      // A null Identity makes TryAdd throw ArgumentNullException, which is a SystemException, so
      // it is caught here and only logged.
      logger.Error("Error adding ParameterSetProvider for ScopeIdentity: " + scopeIdentity.Identity, ex);
    }
  }

  public IEnumerable<IParameterSetController> GetAllCachedParameterSets()
  {
    // ToList takes a snapshot, so callers enumerate a fixed list even if providers are added or
    // removed afterwards.
    return parameterSetProviderCache.Select(x => x.Value)
      .SelectMany(y => y.ParameterSetControllers)
      .ToList();
  }

  public IParameterSetProvider? GetCachedParameterSetProvider(IScopeIdentity scopeIdentity)
  {
    return parameterSetProviderCache.TryGetValue(scopeIdentity.Identity, out var parameterSetProvider)
      ? parameterSetProvider
      : null;
  }

  public IParameterSetProvider? GetCachedParameterSetProvider(string identity)
  {
    return parameterSetProviderCache.TryGetValue(identity, out var parameterSetProvider)
      ? parameterSetProvider
      : null;
  }

  public IEnumerable<IParameterSetController> GetCachedParameterSetsForScope(IScopeIdentity scopeIdentity)
  {
    var parameterSetProvider = GetCachedParameterSetProvider(scopeIdentity);
    if (parameterSetProvider == null)
    {
      logger.Warning("Failed to get parameter sets for display: {0} as it's parameter set provider could not be found", scopeIdentity.Guid.ToString());
      // An empty sequence, never null, is returned when the scope has no cached provider.
      return Enumerable.Empty<IParameterSetController>();
    }

    return parameterSetProvider.ParameterSetControllers;
  }

  public void RemoveCachedParameterSetProvider(IScopeIdentity scopeIdentity)
  {
    if (!parameterSetProviderCache.TryRemove(scopeIdentity.Identity, out var parameterSetProvider))
    {
      return;
    }

    // Dispose runs only when this call actually removed the entry, so concurrent removals of the
    // same scope dispose the provider once.
    parameterSetProvider.Dispose();
    logger.Trace("Removed ParameterSetProvider for ScopeIdentity: {0}", scopeIdentity.Identity);
  }

  protected override void OnDisposeManagedResources()
  {
    signalSubscriptions.Dispose();
    UnsubscribeFromSessionManagerEvents();
    logger.Trace("Disposed ParameterManager");
  }

  private void HandleCompositeSessionLoaded(object? sender, CompositeSessionControllerEventArgs args)
  {
    // When no providers are cached there is nothing to synchronise.
    if (parameterSetProviderCache.IsEmpty)
    {
      return;
    }

    var loadedCompositeSessionController = args.CompositeSessionController;
    logger.Trace("Session loaded signal received for: {0}", loadedCompositeSessionController.Key);

    // Only providers bound to the container that raised the event are considered, and they are
    // synchronised only when the loaded session is that container's primary session.
    foreach (var cachedParameterSetProvider in parameterSetProviderCache.Values
               .Where(p => p.CompositeSessionControllerContainerInstanceIdentifier.Equals(args.CompositeSessionContainerController.InstanceIdentifier)))
    {
      if (args.CompositeSessionContainerController.PrimaryCompositeSession.InstanceIdentifier.Equals(args.CompositeSessionController.InstanceIdentifier))
      {
        cachedParameterSetProvider.SynchroniseCompositeSessionContainerParameters();
      }
    }
  }

  private void HandleFunctionRemoved(FunctionRemoved function)
  {
    if (function?.FunctionDefinition == null)
    {
      return;
    }

    foreach (var kvp in parameterSetProviderCache)
    {
      // Clear isFunction PCs that may be active
      var parameterSets = kvp.Value?.ParameterSetControllers?.Where(pc => pc.DisplayName == function.FunctionDefinition.Name);
      if (parameterSets != null)
      {
        // Only controllers whose primary parameter is a function contribute; ToList fixes the set
        // of parameter controllers before any of them is cleared.
        foreach (var parameterController in parameterSets.Where(psc => psc.Primary?.IsFunction == true).SelectMany(psc => psc.AvailableParameterControllers).ToList())
        {
          kvp.Value?.ClearUnderlyingParameter(parameterController);
        }
      }
    }
  }

  private void HandleSessionUnloaded(SessionUnloaded data)
  {
    if (!parameterSetProviderCache.Values.Any())
    {
      return;
    }

    logger.Trace("Session unloaded signal received for: {0}", data.Data.CompositeSessionKey);
    foreach (var parameterSetProvider in parameterSetProviderCache.Values)
    {
      // Every cached provider receives the key of the unloaded composite session.
      parameterSetProvider.ProcessParameterSetsForSessionUnload(data.Data.CompositeSessionKey);
    }
  }

  private void SubscribeToSessionManagerEvents()
  {
    sessionManager.CompositeSessionLoaded += HandleCompositeSessionLoaded;
  }

  private IDisposable SubscribeToSignal<TSignal>(Action<TSignal> handler)
    where TSignal : ISignal
  {
    return signalBus.Subscribe(handler);
  }

  private void SubscribeToSignals()
  {
    signalSubscriptions.Add(SubscribeToSignal<SessionUnloaded>(HandleSessionUnloaded));
    signalSubscriptions.Add(signalBus.Subscribe<FunctionRemoved>(HandleFunctionRemoved));
  }

  private void UnsubscribeFromSessionManagerEvents()
  {
    sessionManager.CompositeSessionLoaded -= HandleCompositeSessionLoaded;
  }
}
