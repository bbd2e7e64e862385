/*
 * Reads and writes two tab-layout preferences for text sessions, the tab overflow behaviour and
 * the tab strip side. Both are stored as enum names in one category and sub-category of the
 * configuration service. Reads parse the stored string back into the enum and fall back to Menu or
 * Top when it does not parse. RegisterDefaults registers those same values as defaults. Each write
 * first reads the current setting and returns early when it is unchanged, so its event is raised
 * only on a real change and only after the new value is stored.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using ActiproSoftware.Windows.Controls;
using ActiproSoftware.Windows.Controls.Docking;
using RENVINIX.Atlas.Api.Configuration;
using RENVINIX.Atlas.Platform.Presentation.Wpf.EventArguments;
using RENVINIX.Atlas.Platform.Properties;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Configuration
{
    internal class TextSessionFormatConfigurationService : ITextSessionFormatConfigurationService
    {
        private readonly IConfigurationService configurationService;

        public TextSessionFormatConfigurationService(IConfigurationService configurationservice)
        {
            this.configurationService = configurationservice;
        }

        #region Public Properties

        [ExcludeFromCodeCoverage]
        public event EventHandler<TabOverflowEventArgs> TabOverflowChanged;

        [ExcludeFromCodeCoverage]
        public event EventHandler<TabStripSideEventArgs> TabStripSideChanged;

        #endregion

        #region Public Methods

        public TabOverflowBehavior GetTabOverflowSetting()
        {
            // The result of TryGetStringValue is ignored, so whatever optionSelected holds is
            // parsed. A null or unmatched string makes TryParse fail, and the default below is
            // returned.
            configurationService.TryGetStringValue(PlatformResources.ConfigurationGeneral,
                PlatformResources.ConfigurationSubCategoryTextSessionFormat,
                PlatformResources.ConfigurationTabOverflow, out string optionSelected);

            if (Enum.TryParse<TabOverflowBehavior>(optionSelected, out var selSetting))
            {
                return selSetting;
            }

            // Menu matches the default that RegisterDefaults registers, so an unparsable value
            // reads the same as an untouched one.
            return TabOverflowBehavior.Menu;
        }

        public Side GetTabStripSideSetting()
        {
            configurationService.TryGetStringValue(PlatformResources.ConfigurationGeneral,
                PlatformResources.ConfigurationSubCategoryTextSessionFormat,
                PlatformResources.ConfigurationTabStripSide, out string optionSelected);

            if (Enum.TryParse<Side>(optionSelected, out var selSetting))
            {
                return selSetting;
            }

            return Side.Top;
        }
        #endregion

        #region Public Methods - ITextSessionFormatConfigurationService Implementation

        public void RegisterDefaults()
        {
            // Values are stored through ToString as enum names, the same form the getters parse
            // back.
            configurationService.RegisterDefaultValue(PlatformResources.ConfigurationGeneral,
                PlatformResources.ConfigurationSubCategoryTextSessionFormat,
                PlatformResources.ConfigurationTabStripSide, Side.Top.ToString(), false);

            configurationService.RegisterDefaultValue(PlatformResources.ConfigurationGeneral,
                PlatformResources.ConfigurationSubCategoryTextSessionFormat,
                PlatformResources.ConfigurationTabOverflow, TabOverflowBehavior.Menu.ToString(), false);
        }

        public void WriteTabOverflowSetting(TabOverflowBehavior newTabOverflow)
        {
            // Comparing with the stored value avoids a redundant write and a spurious
            // TabOverflowChanged event.
            if (GetTabOverflowSetting() == newTabOverflow)
                return;

            configurationService.WriteValue(PlatformResources.ConfigurationGeneral,
                PlatformResources.ConfigurationSubCategoryTextSessionFormat,
                PlatformResources.ConfigurationTabOverflow, newTabOverflow.ToString(), false);

            // The event is raised after the write, so a handler calling GetTabOverflowSetting
            // already sees the new value.
            TabOverflowChanged?.Invoke(this, new TabOverflowEventArgs(newTabOverflow));
        }

        public void WriteTabStripSetting(Side newTabStrip)
        {
            // As with tab overflow, an unchanged side neither writes nor raises
            // TabStripSideChanged.
            if (GetTabStripSideSetting() == newTabStrip)
                return;

            configurationService.WriteValue(PlatformResources.ConfigurationGeneral,
                PlatformResources.ConfigurationSubCategoryTextSessionFormat,
                PlatformResources.ConfigurationTabStripSide, newTabStrip.ToString(), false);

            TabStripSideChanged?.Invoke(this, new TabStripSideEventArgs(newTabStrip));
        }
        #endregion

    }
}
