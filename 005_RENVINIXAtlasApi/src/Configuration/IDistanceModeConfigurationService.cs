/*
 * Changes the parameter identifier that distance mode maps to.
 */
namespace RENVINIX.Atlas.Api.Configuration
{
  public interface IDistanceModeConfigurationService
  {
    void UpdateDistanceModeMapping(string newParameterIdentifier);
  }
}
