/*
 * Updates a loaded application configuration section in place through a fixed set of independent
 * edits. It drops a metrics setting, a recorder instance and some session browser columns, renames
 * an alarms setting, and adds a display subcategory built from an existing one. Cleanup runs every
 * edit and reports whether any of them changed the section. Each edit reaches its target by fixed
 * category and subcategory names and does nothing when a level along that path is absent.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using RENVINIX.Atlas.Platform.Configuration;

namespace RENVINIX.Atlas.Platform.Services
{
    internal class ConfigurationCleanupService : IConfigurationCleanupService
    {
        /// <summary>
        /// Column names are matched exactly and case-sensitively, because the set uses the default
        /// string comparer, so "key" would not match "Key".
        /// </summary>
        private readonly ImmutableHashSet<string> columnsToRemove;

        public ConfigurationCleanupService()
        {
            columnsToRemove = new List<string> {"Time of Recording", "Key", "Laps", "Lap Count"}.ToImmutableHashSet();

        }

        /// <summary>
        /// Cleans up the passed em-ATLAS configuration by removing any elements which
        /// no longer exist in the latest en-ATLAS build, so as to avoid problematic or unusable configuration states
        /// </summary>
        /// <param name="configuration">The configuration to clean up</param>
        /// <returns>A value indicating whether the cleanup operation has removed anything.</returns>
        public bool Cleanup(ApplicationConfigurationSection configuration)
        {
            // The non-short-circuiting | makes every step run even after an earlier one reports a
            // change; with || a true from the first step would skip the rest. The result is true
            // if any step returned true, so a change made only by the recorder removal still
            // yields true.
            return RemoveOldAppInsightsOption(configuration)
                | RemoveLdfRecorders(configuration)
                | RemoveOldSessionBrowserColumns(configuration)
                | RemoveOldAlarmsEvaluationModeConfigName(configuration)
                | AddPcuDashEntry(configuration);
        }

        private static bool AddPcuDashEntry(ApplicationConfigurationSection configuration)
        {
            if (configuration == null)
                return false;

            var configChanged = false;

            // When Plugins or its subcategories come back null, nothing is added. The check for an
            // existing PCU Dash entry stops repeated cleanups from adding a second one.
            var subs = configuration.Categories["Plugins"]?.SubCategories;
            if (subs != null && !IsPcuDashRegistered(subs))
            {
                configChanged = AddPcuDashSettings(subs, configuration);
            }

            return configChanged;
        }

        private static bool AddPcuDashSettings(SubCategoryCollection subCategoryCollection,
                                               ApplicationConfigurationSection configuration)
        {
            foreach (var elem in subCategoryCollection)
            {
                // Only the first subcategory whose name contains this text, ignoring case, is used
                // as the template. Its settings are added one by one to a new subcategory, which
                // is appended to Plugins, and the method returns at once.
                if (elem is SubCategoryElement subElement &&
                    subElement.Name.Contains("PCU8D Display CAN", System.StringComparison.InvariantCultureIgnoreCase))
                {
                    var newConfigSubCat = new SubCategoryElement
                                          {
                                              Name = "PCU Dash Display",
                                          };

                    foreach (SettingElement setting in subElement.Settings)
                    {
                        newConfigSubCat.Settings.Add(setting);
                    }

                    configuration.Categories["Plugins"]!.SubCategories.Add(newConfigSubCat);
                    return true;
                }
            }

            return false;
        }

        private static bool IsPcuDashRegistered(SubCategoryCollection subCategoryCollection)
        {
            foreach (var elem in subCategoryCollection)
            {
                // The prefix test is ordinal and case-sensitive. The added "PCU Dash Display" name
                // passes it, so once the entry has been added, later runs find it and skip the
                // add.
                if (elem is SubCategoryElement subElement &&
                    subElement.Name.StartsWith("PCU Dash", System.StringComparison.Ordinal))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Only the first subcategory whose name starts with "Preview Features" is searched; if it
        /// lacks the setting, the method returns false without checking later matches.
        /// SingleOrDefault throws if the setting name appears more than once.
        /// </summary>
        private static bool CleanNewPcu8dDisplayEnabled(SubCategoryCollection subCategoryCollection)
        {
            foreach (var elem in subCategoryCollection)
            {
                if (elem is SubCategoryElement subElement &&
                    subElement.Name.StartsWith("Preview Features", System.StringComparison.Ordinal))
                {
                    int removeAt = 0;

                    var value = subElement.Settings.Cast<SettingElement>()
                                     .SingleOrDefault(localElementSetting => localElementSetting.Name == "NewPcu8dDisplayEnabled");

                    if (value == null)
                        return false;
                    
                    removeAt = subElement.Settings.IndexOf(value);
                    subElement.Settings.RemoveAt(removeAt);
                    return true;
                }
            }

            return false;
        }

        private static bool RemoveLdfRecorders(ApplicationConfigurationSection configuration)
        {
            var recorders = configuration?.Categories["Application"]?
                                .SubCategories["Recorders"]?.MultiInstanceSettings;

            // A null anywhere along the Recorders path, or a missing instance with this
            // identifier, makes the method return false.
            if (recorders?["3deb35f0-f58a-4d12-88b3-8d800d119e27"] != null)
            {
                recorders.Remove("3deb35f0-f58a-4d12-88b3-8d800d119e27"); //LDFRecorder
                return true;
            }

            return false;
        }

        private static bool RemoveOldAppInsightsOption(ApplicationConfigurationSection configuration)
        {
            var settings = configuration?.Categories["Diagnostics"]?
                                .SubCategories["Metrics"]?.Settings;

            if (settings?["AppInsightsMetricsEnabled"] != null)
            {
                settings.Remove("AppInsightsMetricsEnabled");
                return true;
            }

            return false;
        }

        private bool RemoveOldSessionBrowserColumns(ApplicationConfigurationSection configuration)
        {
            var details = configuration?.Categories["SessionBrowser"]?.SubCategories["Layout"]?.MultiInstanceSettings["ColumnDetails"]?.InstanceSettings;

            if (details == null)
                return false;

            var removed = false;
            var i = 0;
            // The index advances only when nothing was removed, because RemoveAt shifts the next
            // item into slot i. For Key, Laps, Name, the loop removes Key at 0, then Laps at 0,
            // keeps Name and stops with one column left.
            while (i < details.Count)
            {
                if (columnsToRemove.Contains(details[i].Name))
                {
                    details.RemoveAt(i);
                    removed = true;
                } else
                {
                    i++;
                }
            }

            return removed;
        }

        private static bool RemoveOldAlarmsEvaluationModeConfigName(ApplicationConfigurationSection configuration)
        {
            var alarms = configuration?.Categories["Plugins"]?
                             .SubCategories["Alarms"]?.Settings;

            // The rename removes the old setting and adds a new element under the new name. That
            // element copies details, lock, read-only flag, type and value, so the stored value
            // survives.
            if (alarms?["EvaluationMode"] != null)
            {
                var savedValue = alarms?["EvaluationMode"];
                alarms.Remove("EvaluationMode");

                var newSettingElem = new SettingElement
                {
                    Details = savedValue.Details,
                    LockItem = savedValue.LockItem,
                    Name = "EvaluationModev2",
                    ReadOnly = savedValue.ReadOnly,
                    Type = savedValue.Type,
                    Value = savedValue.Value
                    
                };
                alarms.Add(newSettingElem);
                return true;
            }

            return false;
        }

    }
}
