/*
 * Reads and writes int and string values under a subkey of a chosen base registry key, and lists
 * the subkey names.
 */
namespace RENVINIX.Atlas.Api.Configuration
{
  public interface IRegistryAdapter
  {
    RegistryKeyType BaseRegistryKey { get; set; }
    string SubKey { get; set; }

    string[] GetAllSubKeyNames();
    bool ReadValue(string keyName, out int value);
    bool ReadValue(string keyName, out string value);
    bool WriteValue(string keyName, int value);
    bool WriteValue(string keyName, string value);
  }
}
