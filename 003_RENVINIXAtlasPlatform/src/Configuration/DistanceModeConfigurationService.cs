/*
 * Passes a new parameter identifier for the distance mode mapping straight to the setting service
 * adapter and keeps no state of its own. Any exception from the adapter reaches the caller
 * unchanged.
 */
using RENVINIX.Atlas.Api.Configuration;
using RENVINIX.Atlas.Platform.Interfaces.Configuration;

namespace RENVINIX.Atlas.Platform.Configuration
{
  internal sealed class DistanceModeConfigurationService : IDistanceModeConfigurationService
  {
    private readonly IDistanceModeSettingServiceAdapter settingServiceAdapter;

    public DistanceModeConfigurationService(IDistanceModeSettingServiceAdapter settingServiceAdapter)
    {
      this.settingServiceAdapter = settingServiceAdapter;
    }

    public void UpdateDistanceModeMapping(string newParameterIdentifier)
    {
      settingServiceAdapter.UpdateDistanceModeMapping(newParameterIdentifier);
    }
  }
}
