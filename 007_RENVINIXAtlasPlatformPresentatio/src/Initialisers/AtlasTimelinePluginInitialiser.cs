/*
 * Registers the timeline plugins with the plugin manager by passing them, the timeline group name
 * and the manager to the base class. It has no menu entry, signal or launch path of its own.
 */
using System.Collections.Generic;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Plugins;
using RENVINIX.Atlas.Api.Presentation.Plugins;
using RENVINIX.Atlas.Platform.Initialisers;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Initialisation;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Properties;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Initialisers
{
	internal sealed class AtlasTimelinePluginInitialiser : PluginInitialiserBase, IAtlasTimelinePluginInitialiser
	{
		private readonly IAtlasPluginManager atlasPluginManager;
		public AtlasTimelinePluginInitialiser(IAtlasPluginManager atlasPluginManager, IEnumerable<IAtlasTimelinePlugin> plugins, ILogger logger)
			: base(logger, plugins)
		{
			this.atlasPluginManager = atlasPluginManager;
		}

		public Priority InitialisationPriority
		{
			get { return Priority.Medium; }
		}
		public string InitialisationText
		{
			get { return PresentationResources.InitialisationTextAtlasTimelinePluginInitialiser; }
		}

		public InitialisationResult Initialise()
		{
			// Success is returned unconditionally; any failure inside InitialisePlugins would have
			// to surface as an exception.
			InitialisePlugins(PresentationResources.PluginManagerGroupTimeline, atlasPluginManager);
			return InitialisationResult.Success;
		}
	}
}
