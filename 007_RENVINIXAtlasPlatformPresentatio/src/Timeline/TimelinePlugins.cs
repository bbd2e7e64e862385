/*
 * Shows the first enabled plugin in the timeline plugin group that implements
 * IAtlasTimelinePlugin. Other group members are skipped, and if none qualifies, nothing is shown.
 */
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using RENVINIX.Atlas.Api.Presentation.Plugins;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Properties;
using RENVINIX.Atlas.Api.Plugins;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Timeline
{
	internal sealed class TimelinePlugins : ITimelinePlugins
	{
		private readonly IAtlasPluginManager atlasPluginManager;

		public TimelinePlugins(IAtlasPluginManager atlasPluginManager)
		{
			this.atlasPluginManager = atlasPluginManager;
		}

		public void CreateTimelineView()
		{
			atlasPluginManager.GetEnabledPlugins(PresentationResources.PluginManagerGroupTimeline)
				.OfType<IAtlasTimelinePlugin>()
				.FirstOrDefault()
				?.Show();
		}
	}
}
