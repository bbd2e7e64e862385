/*
 * Reads and writes settings by subkey name and setting name, in bool, int and string forms only,
 * with no double. It also sets defaults, and returns every setting as lists of RegistrySettingItem
 * keyed by string.
 */
using System.Collections.Generic;

namespace RENVINIX.Atlas.Api.Configuration
{
  public interface ILegacyConfigurationService
  {
    IDictionary<string, IList<RegistrySettingItem>> GetAllSettings();
    /// <summary>
    /// Each GetValue overload returns a bool with the value in the out parameter; suppressReadError
    /// defaults to false.
    /// </summary>
    bool GetValue(string subKeyName, string settingName, out bool value, bool suppressReadError = false);
    bool GetValue(string subKeyName, string settingName, out int value, bool suppressReadError = false);
    bool GetValue(string subKeyName, string settingName, out string value, bool suppressReadError = false);
    void SetDefaultValue(string subKeyName, string settingName, bool defaultValue);
    void SetDefaultValue(string subKeyName, string settingName, int defaultValue);
    void SetDefaultValue(string subKeyName, string settingName, string defaultValue);
    bool WriteValue(string subKeyName, string settingName, bool value);
    bool WriteValue(string subKeyName, string settingName, int value);
    bool WriteValue(string subKeyName, string settingName, string value);
  }
}
