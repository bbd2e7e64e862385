/*
 * Registers the x-axis mapping plugins under their group through the base class. Initialise then
 * calls a keyboard shortcut step. Unlike the function editor and parameter browser initialisers,
 * it takes no key handling service or menu registry.
 */
using System;
using System.Collections.Generic;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Plugins;
using RENVINIX.Atlas.Api.Presentation.Plugins;
using RENVINIX.Atlas.Platform.Initialisers;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Initialisation;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Input;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Properties;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Initialisers
{
	internal sealed class AtlasXAxisMappingPluginInitialiser : PluginInitialiserBase, IAtlasXAxisMappingPluginInitialiser
	{
		private readonly IAtlasPluginManager atlasPluginManager;
		public AtlasXAxisMappingPluginInitialiser(IAtlasPluginManager atlasPluginManager, IEnumerable<IAtlasXAxisMappingPlugin> plugins,
			ILogger logger)
			: base(logger, plugins)
		{
			this.atlasPluginManager = atlasPluginManager;
			Guid.NewGuid();
		}

		public Priority InitialisationPriority
		{
			get { return Priority.Medium; }
		}
		public string InitialisationText
		{
			get { return PresentationResources.InitialisationTextAtlasXAxisMappingPluginInitialiser; }
		}

		public InitialisationResult Initialise()
		{
			InitialisePlugins(PresentationResources.PluginManagerGroupXAxisMapping, atlasPluginManager);
			// Runs after the plugins are initialised. The method body is empty, so no shortcut is
			// registered and the call has no effect.
			InitialiseKeyboardShortcuts();

			return InitialisationResult.Success;
		}

		private void InitialiseKeyboardShortcuts()
		{
		}
	}
}
