/*
 * Reports whether the new video display preview feature is enabled. It reads a boolean from the
 * preview features subcategory of the general category on every access, with no caching.
 */
using RENVINIX.Atlas.Api.Configuration;
using RENVINIX.Atlas.Platform.Properties;

namespace RENVINIX.Atlas.Platform.Configuration
{
  public class PreviewFeaturesConfigurationService : IPreviewFeaturesConfigurationService
  {
    private readonly IConfigurationService configurationService;

    public PreviewFeaturesConfigurationService(IConfigurationService configurationService)
    {
      this.configurationService = configurationService;
    }

    public bool IsNewVideoDisplayEnabled
    {
      get
      {
        bool newVideoDisplayConfiguration;
        if (configurationService.TryGetBooleanValue(PlatformResources.ConfigurationGeneral,
          PlatformResources.ConfigurationSubCategoryPreviewFeatures,
          PlatformResources.ConfigurationNewVideoDisplayEnabled,
          out newVideoDisplayConfiguration))
        {
          return newVideoDisplayConfiguration;
        }
        // When the lookup fails, the feature counts as disabled, so it is on only when the setting
        // is found and true.
        return false;
      }
    }
  }
}
