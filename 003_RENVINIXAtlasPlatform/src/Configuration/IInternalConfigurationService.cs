using RENVINIX.Atlas.Api.Configuration;

namespace RENVINIX.Atlas.Platform.Configuration;

/// <summary>
/// Internal extension of the public IConfigurationService that adds category access, undo of
/// pending changes and a reload hook intended for unit tests.
/// </summary>
internal interface IInternalConfigurationService : IConfigurationService
{
    /// <summary>
    /// Gets the list of categories.
    /// </summary>
    IList<ICategory> ConfigurationCategories { get; }

    /// <summary>
    /// Trigger a call to <see cref="IConfigurationService.ReloadConfigurations"/> and <see cref="IConfigurationService.ApplyPendingChanges"/>. This should be used, while unit testing for given service.
    /// </summary>
    void TriggerReloadConfiguration();
    void UndoPendingChanges();

    /// <summary>
    /// Gets the registered configuration for the given category.
    /// </summary>
    /// <param name="category">The category for the required configuration.</param>
    IList<ICategory> GetRegisteredCategories(string category, List<string> notRegisteredDisplays);
}
