namespace RENVINIX.Atlas.Platform.Configuration;

/// <summary>
/// Load and Save exchange a whole System.Configuration.Configuration object, not individual
/// settings.
/// </summary>
public interface IConfigurationRepository
{
    /// <summary>
    /// Return the user configuration.
    /// </summary>
    System.Configuration.Configuration Load();
    void Save(System.Configuration.Configuration userConfiguration);
    void Initialize();
}
