namespace RENVINIX.Atlas.Platform.Aliasing;

/// <summary>
/// Load and Save exchange the whole AliasingConfiguration at once rather than single items.
/// </summary>
public interface IAliasingConfigurationPersistentService
{
    /// <summary>
    /// Loads all persistent configurations
    /// </summary>
    AliasingConfiguration Load();

    /// <summary>
    /// Saves all in-memory configurations item to the persistent store
    /// </summary>
    void Save(AliasingConfiguration configuration);
}
