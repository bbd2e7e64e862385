/*
 * Maps one configuration element with a required key attribute, "name", and two nested
 * collections, "settings" and "multiInstanceSettings". Its Name is the key that
 * SubCategoryCollection uses.
 */
using System.Configuration;

namespace RENVINIX.Atlas.Platform.Configuration
{
    internal sealed class SubCategoryElement : ConfigurationElement
    {
        [ConfigurationProperty(name: "multiInstanceSettings", IsDefaultCollection = false)]
        public MultiInstanceSettingCollection MultiInstanceSettings => (MultiInstanceSettingCollection)this["multiInstanceSettings"];

        [ConfigurationProperty("name", IsRequired = true, IsKey = true)]
        public string Name
        {
            get => (string)this["name"];
            set => this["name"] = value;
        }

        [ConfigurationProperty(name: "settings", IsDefaultCollection =false)]
        public SettingCollection Settings => (SettingCollection)this["settings"];
    }
}
