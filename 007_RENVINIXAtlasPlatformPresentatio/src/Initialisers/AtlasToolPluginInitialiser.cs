/*
 * Registers the tool plugins with the plugin manager and reports a Low initialisation priority.
 * The other plugin initialisers here report Medium or Highest. It adds no menu item, key binding
 * or signal handler.
 */
using System.Collections.Generic;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Plugins;
using RENVINIX.Atlas.Api.Presentation.Plugins;
using RENVINIX.Atlas.Platform.Initialisers;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Initialisation;
using RENVINIX.Atlas.Platform.Properties;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Properties;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Initialisers
{
	internal sealed class AtlasToolPluginInitialiser : PluginInitialiserBase, IAtlasToolPluginInitialiser
	{
		private readonly IAtlasPluginManager atlasPluginManager;
		public AtlasToolPluginInitialiser(IAtlasPluginManager atlasPluginManager, IEnumerable<IAtlasToolPlugin> atlasToolPlugins, ILogger logger)
			: base(logger, atlasToolPlugins)
		{
			this.atlasPluginManager = atlasPluginManager;
		}

		public Priority InitialisationPriority
		{
			get { return Priority.Low; }
		}
		public string InitialisationText
		{
			get { return PresentationResources.InitialisationTextAtlasToolPluginInitialiser; }
		}

		public InitialisationResult Initialise()
		{
			// The group name comes from PlatformResources, not PresentationResources like the
			// other groups here. Code that looks up tool plugins must use that same key.
			InitialisePlugins(PlatformResources.PluginManagerGroupTools, atlasPluginManager);
			return InitialisationResult.Success;
		}
	}
}
