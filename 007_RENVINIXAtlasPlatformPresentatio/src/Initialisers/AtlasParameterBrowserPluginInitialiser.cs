/*
 * Sets up the parameter browser plugins and three ways of opening one: a ShowParameterBrowser
 * signal, a View menu entry and a keyboard command. The signal subscription is made in the
 * constructor. The menu and key registrations are made later, in Initialise, after the plugins.
 * All three paths call LaunchParameterBrowser. It shows the first enabled parameter browser plugin
 * while a metric timer runs. A single GUID identifies both the menu source and the key handling
 * service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Diagnostics;
using RENVINIX.Atlas.Api.Plugins;
using RENVINIX.Atlas.Api.Presentation.Input;
using RENVINIX.Atlas.Api.Presentation.Signals;
using RENVINIX.Atlas.Api.Presentation.Commands;
using RENVINIX.Atlas.Api.Presentation.Plugins;
using RENVINIX.Atlas.Api.Presentation.Menu;
using RENVINIX.Atlas.Platform.Diagnostics;
using RENVINIX.Atlas.Platform.Initialisers;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Initialisation;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Input;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Properties;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Initialisers
{
	internal sealed class AtlasParameterBrowserPluginInitialiser : PluginInitialiserBase, IAtlasParameterBrowserPluginInitialiser
	{
		private readonly IAtlasPluginManager atlasPluginManager;
		private readonly IKeyHandlingService keyHandlingService;
		private readonly IMenuRegistry menuRegistry;
		/// <summary>
		/// Shared by the menu registration and the key handling service so both belong to one
		/// source id.
		/// </summary>
		private readonly Guid menuSource;
		private readonly IAtlasMetrics metrics;
		private readonly ISignalBus signalBus;
		public AtlasParameterBrowserPluginInitialiser(IAtlasPluginManager atlasPluginManager, IMenuRegistry menuRegistry, IEnumerable<IAtlasParameterBrowserPlugin> plugins,
			IKeyHandlingServiceFactory keyHandlingServiceFactory, IAtlasMetrics metrics, ILogger logger, ISignalBus signalBus)
			: base(logger, plugins)
		{
			this.atlasPluginManager = atlasPluginManager;
			this.menuRegistry = menuRegistry;
			menuSource = Guid.NewGuid();
			keyHandlingService = keyHandlingServiceFactory.Create(menuSource);
			this.metrics = metrics;
			this.signalBus = signalBus;
			// Because this runs in the constructor, signals are handled even before Initialise;
			// until a plugin is enabled they find nothing to show.
			SubscribeToSignal();
		}

		private void SubscribeToSignal()
		{
			this.signalBus.Subscribe <ShowParameterBrowser>(_ => LaunchParameterBrowser());
		}

		public Priority InitialisationPriority
		{
			get { return Priority.Medium; }
		}
		public string InitialisationText
		{
			get { return PresentationResources.InitialisationTextAtlasParameterBrowserPluginInitialiser; }
		}

		public InitialisationResult Initialise()
		{
			// The plugin group is set up before the menu entry and key handler are registered, so
			// those two paths only become available once it exists.
			InitialisePlugins(PresentationResources.PluginManagerGroupParameterBrowser, atlasPluginManager);
			InitialiseMenu();
			InitialiseKeyboardShortcuts();

			return InitialisationResult.Success;
		}

		private void HandleShowParameterBrowserKey(object sender, KeyInputInfo inputInfo)
		{
			LaunchParameterBrowser();
		}
		private void InitialiseKeyboardShortcuts()
		{
			keyHandlingService.RegisterKeyInputHandler(InputCommandId.ShowParameterBrowser, HandleShowParameterBrowserKey);
		}

		private void InitialiseMenu()
		{
			// The extra arguments before the title strings are passed to the registry unchanged;
			// only the command decides what happens when the item is chosen.
			menuRegistry.Register(menuSource, new DelegateCommand(LaunchParameterBrowser), "P", true, false,
				101, PresentationResources.MenuViewTitle, PresentationResources.MenuViewParameterBrowser);
		}

		private void LaunchParameterBrowser()
		{
			using (metrics.GetMetricTimer(MetricDefinitions.ParameterBrowserDisplay))
			{
				// With several enabled browsers only the first is shown; with none the method
				// returns and only the timing is recorded.
				var parameterBrowser = atlasPluginManager.GetEnabledPlugins(PresentationResources.PluginManagerGroupParameterBrowser).OfType<IAtlasParameterBrowserPlugin>().FirstOrDefault();
				if (parameterBrowser == null)
				{
					return;
				}
				parameterBrowser.Show();
			}
		}
	}
}
