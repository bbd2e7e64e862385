/*
 * Enum setting stored as the member's name string. A default is used when no string is stored or
 * the string does not parse as a member of T.
 */
using System;
using RENVINIX.Atlas.Api.Configuration;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Configuration.Settings
{
    public sealed class EnumConfigurationSetting<T> : ConfigurationSetting
        where T : struct, Enum
    {
        private readonly T defaultValue;
        public T Value;

        public EnumConfigurationSetting(string categoryName, string subCategoryName, string settingName, T defaultValue)
            : base(categoryName, subCategoryName, settingName)
        {
            this.defaultValue = defaultValue;
        }

        public override void LoadValue(IConfigurationService configurationService)
        {
            // The default is assigned first, so a failed read or failed parse leaves it in place.
            // For example, stored text "Foo" for an enum with no such member keeps defaultValue.
            Value = defaultValue;

            if (configurationService.TryGetStringValue(CategoryName, SubCategoryName, SettingName, out var result))
            {
                if (Enum.TryParse(result, out T value))
                {
                    Value = value;
                }
            }
        }

        public override void SaveValue(IConfigurationService configurationService)
        {
            // ToString writes the member name, which Enum.TryParse in LoadValue reads back.
            configurationService.WriteValue(CategoryName, SubCategoryName, SettingName, Value.ToString(), true);
        }
    }
}
