/*
 * Opens application windows and tool panes through injected services. Load builds a named window
 * on a new STA thread that runs its own dispatcher loop, so that window gets a UI thread separate
 * from the main one. The filter and parameter browser methods show the first enabled plugin of the
 * matching type from a plugin group. The properties methods pass the active display's view names
 * to their controllers. ShowOptions creates and shows the configuration window, then sends a
 * signal carrying the requested category. The class holds no state beyond the services given to
 * its constructor.
 */
using System.Linq;
using System.Threading;
using System.Windows.Threading;
using JetBrains.Annotations;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Diagnostics;
using RENVINIX.Atlas.Api.Plugins;
using RENVINIX.Atlas.Api.Presentation.Configuration;
using RENVINIX.Atlas.Api.Presentation.Displays;
using RENVINIX.Atlas.Api.Presentation.ParameterProperties;
using RENVINIX.Atlas.Api.Presentation.Plugins;
using RENVINIX.Atlas.Api.Presentation.ViewModels;
using RENVINIX.Atlas.Api.Presentation.Views;
using RENVINIX.Atlas.Api.Presentation.Windows;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Configuration;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Properties;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf
{
	internal sealed class WindowLoader : IWindowLoader
	{
		private readonly IActiveDisplayManager activeDisplayManager;

		private readonly IAtlasPluginManager atlasPluginManager;

		private readonly IDisplayPropertiesController displayPropertiesController;

		private readonly IParameterPropertiesController parameterPropertiesController;

		private readonly ISignalBus signalBus;

		private readonly IViewFactory viewFactory;

		private readonly IViewRegistry viewRegistry;

		public WindowLoader(
			[NotNull] IActiveDisplayManager activeDisplayManager,
			[NotNull] IDisplayPropertiesController displayPropertiesController,
			[NotNull] IParameterPropertiesController parameterPropertiesController,
			[NotNull] IAtlasPluginManager atlasPluginManager,
			[NotNull] IViewRegistry viewRegistry,
			[NotNull] IViewFactory viewFactory,
			[NotNull] ISignalBus signalBus)
		{
			this.activeDisplayManager = activeDisplayManager;
			this.displayPropertiesController = displayPropertiesController;
			this.parameterPropertiesController = parameterPropertiesController;
			this.atlasPluginManager = atlasPluginManager;
			this.viewRegistry = viewRegistry;
			this.viewFactory = viewFactory;
			this.signalBus = signalBus;
		}

		[Api.Diagnostics.ExcludeFromNDependAnalysis("New thread required to create window with separate dispatcher.")]
		public void Load(string viewName)
		{
			// The lambda runs entirely on the new thread, so every object it creates has that
			// thread's dispatcher.
			Thread uiThread = new Thread(
				() =>
				{
					// Dispatcher.CurrentDispatcher creates a dispatcher for this new thread, and
					// installing its synchronization context makes awaits in the window's code
					// resume on this thread.
					SynchronizationContext.SetSynchronizationContext(
						new DispatcherSynchronizationContext(
							Dispatcher.CurrentDispatcher));
					var window = this.viewFactory.CreateView<IWindow>(viewName, null);
					// If the factory yields no window, the thread ends here without starting a
					// dispatcher loop.
					if (window == null)
					{
						return;
					}
					// Shutting down the dispatcher ends the Dispatcher.Run call below, which lets
					// the thread finish once the window closes.
					window.Closed += (s, e) => { window.Dispatcher.BeginInvokeShutdown(DispatcherPriority.Background); };
					window.Show();
					// Dispatcher.Run blocks and pumps this thread's messages until the shutdown
					// requested in the Closed handler.
					Dispatcher.Run();
				});
			// As a background thread it does not keep the process alive when the main application
			// exits.
			uiThread.IsBackground = true;
			// WPF needs an STA thread, and the apartment state must be set before Start.
			uiThread.SetApartmentState(ApartmentState.STA);
			uiThread.Start();
		}

		public void ShowDisplayProperties()
		{
			IDisplayViewModel display = this.activeDisplayManager.GetActiveDisplay();
			this.displayPropertiesController.ShowDisplayProperties(display.DisplayPropertiesViewName, PropertyLevel.Display);
		}

		public void ShowErrorFilterWindow()
		{
			// If no enabled plugin of this type is in the group, FirstOrDefault gives null and the
			// ?. call below does nothing.
			IAtlasErrorFilterPlugin errorFilterWindow = this.atlasPluginManager.GetEnabledPlugins(PresentationResources.PluginManagerGroupErrorFilter).OfType<IAtlasErrorFilterPlugin>().FirstOrDefault();
			errorFilterWindow?.Show();
		}

		public void ShowEventFilterWindow()
		{
			IAtlasEventFilterPlugin eventFilterWindow = this.atlasPluginManager.GetEnabledPlugins(PresentationResources.PluginManagerGroupEventFilter).OfType<IAtlasEventFilterPlugin>().FirstOrDefault();
			eventFilterWindow?.Show();
		}

		public void ShowOptions(
			string category,
			string subCategory)
		{
			IConfigurationWindow configWindow = this.viewFactory.CreateView<IConfigurationWindow>(PresentationResources.ConfigurationWindow, null);

			// The host window is set before Show, so the window is shown already attached to its
			// host.
			this.viewRegistry.SetHostWindowOn(configWindow);

			configWindow.Show();

			configWindow.Activate();
			// The category and subcategory are not passed to the window itself; they are sent as a
			// signal after the window is shown and activated.
			this.signalBus.Send(new SelectConfigurationSignal(category, subCategory));
		}

		public void ShowParameterBrowser()
		{
			IAtlasParameterBrowserPlugin parameterBrowserWindow = this.atlasPluginManager.GetEnabledPlugins(PresentationResources.PluginManagerGroupParameterBrowser).OfType<IAtlasParameterBrowserPlugin>().FirstOrDefault();
			parameterBrowserWindow?.Show();
		}

		public void ShowParameterProperties()
		{
			IDisplayViewModel display = this.activeDisplayManager.GetActiveDisplay();
			this.parameterPropertiesController.ShowParameterProperties(PropertyLevel.Display, display.ParameterPropertiesViewName);
		}
	}
}
