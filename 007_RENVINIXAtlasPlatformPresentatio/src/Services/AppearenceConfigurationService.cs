/*
 * Reads and writes two tab appearance settings, tab overflow behaviour and tab strip side. Each is
 * stored as an enum name string in one appearance sub-category of the general configuration
 * category. Each getter falls back to the same value that RegisterDefaults registers when the
 * stored string is missing or does not parse. Each writer checks the current getter result first,
 * stores the new name, and then raises its change event, so listeners hear only real changes.
 */
using System;
using ActiproSoftware.Windows.Controls;
using ActiproSoftware.Windows.Controls.Docking;
using RENVINIX.Atlas.Api.Configuration;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces;
using RENVINIX.Atlas.Platform.Presentation.Wpf.EventArguments;
using RENVINIX.Atlas.Platform.Properties;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Services
{
	public class AppearenceConfigurationService : IAppearenceConfigurationService
	{
		private readonly IConfigurationService configurationService;

		public event EventHandler<TabOverflowEventArgs> TabOverflowChanged;

		public event EventHandler<TabStripSideEventArgs> TabStripSideChanged;

		public AppearenceConfigurationService(IConfigurationService configurationService)
		{
			this.configurationService = configurationService;
		}

		public TabOverflowBehavior GetTabOverflowSetting()
		{
			// The success flag is ignored. If nothing parseable comes back, the parse below fails
			// and MultiRow is returned. Enum.TryParse is case-sensitive here, so "multirow" also
			// falls back.
			configurationService.TryGetStringValue(PlatformResources.ConfigurationGeneral, PlatformResources.ConfigurationSubCategoryAppearence, PlatformResources.ConfigurationTabOverflow, out var tabOverflowSetting);

			if (!Enum.TryParse(tabOverflowSetting, out TabOverflowBehavior tabOverflowBehavior))
			{
				return TabOverflowBehavior.MultiRow;
			}

			return tabOverflowBehavior;
		}

		public Side GetTabStripSideSetting()
		{
			configurationService.TryGetStringValue(PlatformResources.ConfigurationGeneral, PlatformResources.ConfigurationSubCategoryAppearence, PlatformResources.ConfigurationTabStripSide, out var tabStripSetting);

			if (!Enum.TryParse(tabStripSetting, out Side tabStripSide))
			{
				return Side.Top;
			}

			return tabStripSide;
		}

		public void RegisterDefaults()
		{
			// These defaults match the getters' fallbacks, Top and MultiRow, so an unset value
			// reads the same either way.
			configurationService.RegisterDefaultValue(PlatformResources.ConfigurationGeneral, PlatformResources.ConfigurationSubCategoryAppearence, PlatformResources.ConfigurationTabStripSide, Side.Top.ToString(), false);
			configurationService.RegisterDefaultValue(PlatformResources.ConfigurationGeneral, PlatformResources.ConfigurationSubCategoryAppearence, PlatformResources.ConfigurationTabOverflow, TabOverflowBehavior.MultiRow.ToString(), false);
		}

		public void WriteTabOverflowSetting(TabOverflowBehavior newTabOverflow)
		{
			// The check goes through the getter, so an unparseable stored value counts as its
			// fallback. With "Foo" stored, writing MultiRow is skipped and no event fires.
			if (GetTabOverflowSetting() == newTabOverflow) return;

			configurationService.WriteValue(PlatformResources.ConfigurationGeneral, PlatformResources.ConfigurationSubCategoryAppearence, PlatformResources.ConfigurationTabOverflow, newTabOverflow.ToString(), false);
			TabOverflowChanged?.Invoke(this, new TabOverflowEventArgs(newTabOverflow));
		}

		public void WriteTabStripSetting(Side newTabStrip)
		{
			if (GetTabStripSideSetting() == newTabStrip) return;

			configurationService.WriteValue(PlatformResources.ConfigurationGeneral, PlatformResources.ConfigurationSubCategoryAppearence, PlatformResources.ConfigurationTabStripSide, newTabStrip.ToString(), false);
			TabStripSideChanged?.Invoke(this, new TabStripSideEventArgs(newTabStrip));
		}
	}
}
