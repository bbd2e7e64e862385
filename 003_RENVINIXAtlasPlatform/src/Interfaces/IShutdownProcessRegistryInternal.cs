using RENVINIX.Atlas.Api;

namespace RENVINIX.Atlas.Platform.Interfaces;

internal interface IShutdownProcessRegistryInternal : IShutdownProcessRegistry
{
    /// <summary>
    /// Internal side of the registry, exposing every registered shutdown action as a list.
    /// </summary>
    IList<Action> GetAll();

    /// <summary>
    /// Runs every registered action.
    /// </summary>
    void Shutdown();
}
