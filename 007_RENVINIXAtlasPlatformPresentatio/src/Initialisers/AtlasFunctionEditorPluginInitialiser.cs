/*
 * Sets up the function editor plugins and two ways of opening them: a View menu entry and a
 * keyboard command. One GUID, made in the constructor, identifies both the menu registration and
 * the key handling service. Initialise registers the plugins, then the menu item, then the key
 * handler. Both the menu command and the key handler end in LaunchFunctionEditor, which shows the
 * first enabled function editor plugin under a metric timer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Diagnostics;
using RENVINIX.Atlas.Api.Plugins;
using RENVINIX.Atlas.Api.Presentation.Input;
using RENVINIX.Atlas.Api.Presentation.Plugins;
using RENVINIX.Atlas.Api.Presentation.Commands;
using RENVINIX.Atlas.Api.Presentation.Menu;
using RENVINIX.Atlas.Platform.Diagnostics;
using RENVINIX.Atlas.Platform.Initialisers;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Initialisation;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Input;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Properties;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Initialisers
{
	internal sealed class AtlasFunctionEditorPluginInitialiser : PluginInitialiserBase, IAtlasFunctionEditorPluginInitialiser
	{
		private readonly IAtlasPluginManager atlasPluginManager;
		private readonly IKeyHandlingService keyHandlingService;
		private readonly IMenuRegistry menuRegistry;
		/// <summary>
		/// Created once per instance and shared by the menu registration and the key handling
		/// service, so both are filed under the same source id.
		/// </summary>
		private readonly Guid menuSource;
		private readonly IAtlasMetrics metrics;

		public AtlasFunctionEditorPluginInitialiser(IAtlasPluginManager atlasPluginManager, ILogger logger, IAtlasMetrics metrics, IEnumerable<IAtlasFunctionEditorPlugin> plugins,
			IMenuRegistry menuRegistry, IKeyHandlingServiceFactory keyHandlingServiceFactory)
			: base(logger, plugins)
		{
			this.atlasPluginManager = atlasPluginManager;
			this.metrics = metrics;
			this.menuRegistry = menuRegistry;
			menuSource = Guid.NewGuid();
			// The factory builds a new service bound to menuSource, which registers its preview
			// key handler straight away.
			keyHandlingService = keyHandlingServiceFactory.Create(menuSource);
		}
		public Priority InitialisationPriority
		{
			get { return Priority.Highest; }
		}
		public string InitialisationText
		{
			get { return PresentationResources.InitialisationTextAtlasFunctionEditorPluginInitialiser; }
		}

		public InitialisationResult Initialise()
		{
			// Plugins are initialised before the menu item and key handler exist, so neither entry
			// point can be used before the group is set up.
			InitialisePlugins(PresentationResources.PluginManagerGroupFunctionEditor, atlasPluginManager);
			InitialiseMenu();
			InitialiseKeyboardShortcuts();

			return InitialisationResult.Success;
		}

		private void HandleShowFunctionEditorKey(object sender, KeyInputInfo keyInputInfo)
		{
			LaunchFunctionEditor();
		}

		private void InitialiseKeyboardShortcuts()
		{
			// The key's sender and KeyInputInfo are ignored by HandleShowFunctionEditorKey; it
			// only launches the editor.
			keyHandlingService.RegisterKeyInputHandler(InputCommandId.ShowFunctionEditor, HandleShowFunctionEditorKey);
		}

		private void InitialiseMenu()
		{
			// The command wraps LaunchFunctionEditor, so choosing the menu item and pressing the
			// key do exactly the same thing.
			menuRegistry.Register(menuSource, new DelegateCommand(LaunchFunctionEditor), 102,
				PresentationResources.MenuViewTitle, PresentationResources.MenuViewFunctionEditor);
		}

		private void LaunchFunctionEditor()
		{
			using (metrics.GetMetricTimer(MetricDefinitions.FunctionEditorDisplay))
			{
				// A null result means no enabled function editor plugin; the launch then does
				// nothing besides the timing.
				var functionEditor = atlasPluginManager.GetEnabledPlugins(PresentationResources.PluginManagerGroupFunctionEditor).OfType<IAtlasFunctionEditorPlugin>().FirstOrDefault();
				if (functionEditor == null)
				{
					return;
				}
				functionEditor.Show();
			}
		}
	}
}
