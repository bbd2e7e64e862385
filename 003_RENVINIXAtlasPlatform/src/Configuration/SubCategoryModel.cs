/*
 * Presents a SubCategoryElement as model objects. Settings and MultiInstanceSettings are list
 * snapshots rebuilt from the element in the constructor and after each add. The add methods write
 * a new element into the underlying configuration collection before rebuilding, so the snapshots
 * always reflect the element. Enumerables obtained before an add are earlier lists and do not
 * include the new entry.
 */
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Linq;
using RENVINIX.Atlas.Api.Configuration;

namespace RENVINIX.Atlas.Platform.Configuration
{
    [DebuggerDisplay("SubCategory: {Name}")]
    internal sealed class SubCategoryModel : ISubCategory, ICategoryElement
    {
        private readonly SubCategoryElement subCategory;

        public SubCategoryModel(SubCategoryElement subCategory)
        {
            this.subCategory = subCategory;
            InitializeSettings();
        }

        public IEnumerable<IMultiInstanceSetting> MultiInstanceSettings { get; private set; }

        public string Name => subCategory.Name;

        public IEnumerable<ISetting> Settings { get; private set; }

        /// <summary>
        /// Copies only Name and Type from the incoming setting into the new configuration element.
        /// </summary>
        public void AddSetting(ISetting setting)
        {
            var element = new SettingElement
            {
                Name = setting.Name,
                Type = setting.Type
            };

            subCategory.Settings.Add(element);
            InitializeSettings();
        }

        /// <summary>
        /// Copies only Name and ReadOnly from the incoming setting.
        /// </summary>
        public void AddMultiInstanceSetting(IMultiInstanceSetting setting)
        {
            var element = new MultiInstanceSettingElement
            {
                Name = setting.Name,
                ReadOnly = setting.ReadOnly,
            };

            subCategory.MultiInstanceSettings.Add(element);
            InitializeSettings();
        }

        private void InitializeSettings()
        {
            // OfType drops any entry that is not the expected element type, and ToList fixes each
            // list so that later edits to the element do not reach it.
            Settings = subCategory.Settings.OfType<SettingElement>().Select(element => new SettingModel(element)).ToList();
            MultiInstanceSettings = subCategory.MultiInstanceSettings.OfType<MultiInstanceSettingElement>().Select(element => new MultiInstanceSettingModel(element)).ToList();
        }
    }
}
