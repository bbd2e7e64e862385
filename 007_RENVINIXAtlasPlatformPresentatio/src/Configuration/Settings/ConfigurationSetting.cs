/*
 * Abstract setting addressed by category, subcategory and name. Subclasses hold a typed value and
 * move it to and from the configuration service through LoadValue and SaveValue.
 */
using RENVINIX.Atlas.Api.Configuration;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Configuration.Settings
{
    public abstract class ConfigurationSetting
    {
        protected ConfigurationSetting(string categoryName, string subCategoryName, string settingName)
        {
            CategoryName = categoryName;
            SubCategoryName = subCategoryName;
            SettingName = settingName;
        }

        public string CategoryName { get; }

        public string SettingName { get; }

        public string SubCategoryName { get; }

        public abstract void LoadValue(IConfigurationService configurationService);

        public abstract void SaveValue(IConfigurationService configurationService);
    }
}
