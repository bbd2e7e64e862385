/*
 * Updates the distance mode mapping to use a new parameter identifier.
 */
namespace RENVINIX.Atlas.Platform.Interfaces.Configuration;

internal interface IDistanceModeSettingServiceAdapter
{
    void UpdateDistanceModeMapping(string newParameterIdentifier);
}
