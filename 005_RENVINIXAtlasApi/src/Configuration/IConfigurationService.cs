/*
 * Reads and writes configuration values addressed by three names: category, subcategory and
 * setting. A setting holds either a single string, int, double or bool value, or a set of named
 * instances, each with its own key-value pairs. Defaults are registered with the RegisterDefault
 * methods. Reads go through Try methods that return a bool and hand the value back in an out
 * parameter. Writes go through WriteValue and WriteInstanceValue. IsDirty and MarkAsDirty track
 * unsaved state alongside SaveChanges, and two events report saves and refreshes.
 */
using System;
using System.Collections.Generic;

namespace RENVINIX.Atlas.Api.Configuration
{
  public interface IConfigurationService
  {
    event EventHandler ConfigurationRefreshed;
    event EventHandler ConfigurationSaved;
    IEnumerable<ICategory> EnumerateCategories();
    bool IsDirty { get; }

    bool RegisterDefaultInstanceValue(string categoryName, string subCategoryName, string settingName, string instanceName);
    /// <summary>
    /// The four overloads differ only in value type; overrideIfEmpty defaults to false in each.
    /// </summary>
    bool RegisterDefaultValue(string categoryName, string subCategoryName, string settingName, string value, bool overrideIfEmpty = false);
    bool RegisterDefaultValue(string categoryName, string subCategoryName, string settingName, int value, bool overrideIfEmpty = false);
    bool RegisterDefaultValue(string categoryName, string subCategoryName, string settingName, double value, bool overrideIfEmpty = false);
    bool RegisterDefaultValue(string categoryName, string subCategoryName, string settingName, bool value, bool overrideIfEmpty = false);
    /// <summary>
    /// RemoveInstance handles one instance and returns a bool, while RemoveInstances takes a list
    /// of names and returns nothing.
    /// </summary>
    bool RemoveInstance(string categoryName, string subCategoryName, string settingName, string instanceName);

    void RemoveInstances(string categoryName, string subCategoryName, string settingName, IList<string> instanceNames);
    void SaveChanges();
    void MarkAsDirty();
    bool TryGetBooleanValue(string categoryName, string subCategoryName, string settingName, out bool value);
    bool TryGetDoubleValue(string categoryName, string subCategoryName, string settingName, out double value);
    bool TryGetInstanceNames(string categoryName, string subCategoryName, string settingName, out IEnumerable<string> values);
    bool TryGetInstanceSettings(string categoryName, string subCategoryName, string settingName, string instanceName, out IDictionary<string, string> values);
    bool TryGetInt32Value(string categoryName, string subCategoryName, string settingName, out int value);
    bool TryGetMultiInstanceSettings(string categoryName, string subCategoryName, string settingName, out IList<string> values);
    bool TryGetStringValue(string categoryName, string subCategoryName, string settingName, out string value);
    /// <summary>
    /// Here createIfMissing defaults to true.
    /// </summary>
    bool WriteInstanceValue(string categoryName, string subCategoryName, string settingName, string instanceName, string key, string value, bool createIfMissing = true);
    /// <summary>
    /// Unlike WriteInstanceValue, createIfMissing defaults to false in every WriteValue overload,
    /// so leaving it out gives different behaviour between the two.
    /// </summary>
    bool WriteValue(string categoryName, string subCategoryName, string settingName, string value, bool createIfMissing = false);
    bool WriteValue(string categoryName, string subCategoryName, string settingName, int value, bool createIfMissing = false);
    bool WriteValue(string categoryName, string subCategoryName, string settingName, bool value, bool createIfMissing = false);
    bool WriteValue(string categoryName, string subCategoryName, string settingName, double value, bool createIfMissing = false);
  }
}
