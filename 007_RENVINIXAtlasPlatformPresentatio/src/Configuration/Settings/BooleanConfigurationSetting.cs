/*
 * Boolean setting held in a public field and stored through the configuration service; a value
 * that cannot be read loads as false.
 */
using RENVINIX.Atlas.Api.Configuration;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Configuration.Settings
{
    public sealed class BooleanConfigurationSetting : ConfigurationSetting
    {
        /// <summary>
        /// LoadValue overwrites this from the store, and SaveValue writes whatever it holds at that
        /// moment.
        /// </summary>
        public bool Value;

        public BooleanConfigurationSetting(string categoryName, string subCategoryName, string settingName)
            : base(categoryName, subCategoryName, settingName)
        {
        }

        public override void LoadValue(IConfigurationService configurationService)
        {
            if (!(configurationService.TryGetBooleanValue(CategoryName, SubCategoryName, SettingName, out var result)))
            {
                result = false;
            }
            Value = result;
        }

        public override void SaveValue(IConfigurationService configurationService)
        {
            configurationService.WriteValue(CategoryName, SubCategoryName, SettingName, Value, true);
        }
    }
}
