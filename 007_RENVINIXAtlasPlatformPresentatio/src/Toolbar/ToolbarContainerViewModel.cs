/*
 * Holds one named toolbar's layout state (band, position within the band and visibility) and the
 * item view models shown in it, for binding. Setting Band or BandIndex saves the new value through
 * the configuration service and then raises change notification. IsVisible is only notified and
 * never saved. Name is set once in the constructor, and the item list is the one the caller passed
 * in.
 */
using RENVINIX.Atlas.Api.Configuration;
using RENVINIX.Atlas.Api.Presentation.ViewModels;
using RENVINIX.Atlas.Api.Presentation.Toolbar;
using RENVINIX.Atlas.Platform.Properties;

using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Toolbar
{
    internal sealed class ToolbarContainerViewModel : ViewModelBase, IToolbarContainerViewModel
    {
        private readonly IConfigurationService configurationService;
        private readonly IList<IToolbarItemViewModel> toolbarItems;
        private Int32 band;
        private Int32 bandIndex;
        private Boolean isVisible;

        public ToolbarContainerViewModel(String name, IList<IToolbarItemViewModel> toolbarItems, IConfigurationService configurationService)
        {
            Name = name;
            // The list reference is stored rather than copied, so items added through AddToolbar
            // also appear in the caller's list.
            this.toolbarItems = toolbarItems;
            this.configurationService = configurationService;

            // Set through the property, so every container starts visible and raises a
            // notification.
            this.IsVisible = true;
        }

        public Int32 Band
        {
            get
            {
                return this.band;
            }
            set
            {
                this.band = value;
                // There is no equality check, so every assignment writes to configuration, even
                // when the value is unchanged. For example, Band = 2 writes "2" under the property
                // name "Band".
                WriteConfigurationInstanceValue(value.ToString());
                NotifyPropertyChanged();
            }
        }

        public Int32 BandIndex
        {
            get
            {
                return this.bandIndex;
            }
            set
            {
                this.bandIndex = value;
                // This follows the same pattern as Band. The value is saved under the name
                // "BandIndex" before listeners are notified.
                WriteConfigurationInstanceValue(value.ToString());
                NotifyPropertyChanged();
            }
        }

        public Boolean IsVisible
        {
            get
            {
                return this.isVisible;
            }
            set
            {
                this.isVisible = value;
                NotifyPropertyChanged();
            }
        }

        public String Name { get; private set; }

        public IEnumerable<IToolbarItemViewModel> ToolbarItems => this.toolbarItems;

        public void AddToolbar(IToolbarItemViewModel toolbarItem)
        {
            // A null item is ignored without any error.
            if (toolbarItem != null)
            {
                this.toolbarItems.Add(toolbarItem);
            }
        }

        /// <summary>
        /// CallerMemberName makes the compiler pass the calling setter's name, so Band and
        /// BandIndex each write to their own setting without naming themselves.
        /// </summary>
        private void WriteConfigurationInstanceValue(String value, [CallerMemberName] String propertyName = "")
        {
            // The setting is identified by the application category, the layout subcategory, the
            // toolbars instance name, this container's Name and the property name, so containers
            // with different names keep separate values.
            this.configurationService.WriteInstanceValue(PlatformResources.SettingsCategoryApplication,
                                                         PlatformResources.SettingsSubCategoryLayout,
                                                         PlatformResources.SettingsInstanceNameToolbars,
                                                         this.Name,
                                                         propertyName,
                                                         value);
        }
    }
}
