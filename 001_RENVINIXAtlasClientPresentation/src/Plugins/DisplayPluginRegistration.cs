/*
 * Turns an initialised Atlas plugin into a display. It finds the plugin's display description and
 * registers the shared envelope view and view-model under the plugin's name. It then hands the
 * plugin's own view and view-model types to the letter display factory and adds menu, toolbar,
 * key-handler and selected-parameter presenter entries. Each display therefore opens as an
 * envelope whose content the factory builds from the letter types recorded here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Plugins;
using RENVINIX.Atlas.Api.Presentation.Displays;
using RENVINIX.Atlas.Api.Presentation.Input;
using RENVINIX.Atlas.Api.Presentation.ParameterBrowser;
using RENVINIX.Atlas.Client.Presentation.Displays;
using RENVINIX.Atlas.Client.Presentation.Factories;
using RENVINIX.Atlas.Client.Platform.Plugins;

namespace RENVINIX.Atlas.Client.Presentation.Plugins
{
    internal sealed class DisplayPluginRegistration : IPluginRegistration
    {
        /// <summary>
        /// All IDisplayPlugin instances from the container, searched by type for wrappers that do
        /// not describe themselves.
        /// </summary>
        private readonly IEnumerable<IDisplayPlugin> displayPlugins;
        private readonly IDisplayRegistry displayRegistry;
        private readonly IKeyActionService keyActionService;
        private readonly ILetterDisplayFactory letterDisplayFactory;
        private readonly ILogger logger;
        private readonly ISelectedParameterPresenterRegistry selectedParameterPresenterRegistry;

        public DisplayPluginRegistration(ILogger logger, IDisplayRegistry displayRegistry, ISelectedParameterPresenterRegistry selectedParameterPresenterRegistry, IKeyActionService keyActionService, ILetterDisplayFactory letterDisplayFactory, IEnumerable<IDisplayPlugin> displayPlugins)
        {
            this.logger = logger;
            this.displayRegistry = displayRegistry;
            this.selectedParameterPresenterRegistry = selectedParameterPresenterRegistry;
            this.keyActionService = keyActionService;
            this.letterDisplayFactory = letterDisplayFactory;
            this.displayPlugins = displayPlugins;
        }

        public void Register(IAtlasPlugin atlasPlugin)
        {
            // A plugin that describes its own display (DisplayPlugin) is used as it is; an
            // AtlasDisplayPluginBase names the registered IDisplayPlugin that describes it.
            var displayPlugin = atlasPlugin as IDisplayPlugin ?? this.displayPlugins.FirstOrDefault(dp => dp.DisplayPluginType == (atlasPlugin as AtlasDisplayPluginBase)?.DisplayPluginType);

            // A plugin of neither kind also ends here: it is logged and nothing is registered for
            // it.
            if (displayPlugin == null)
            {
                this.logger.Error("Unable to find plugin display information, please ensure plugin has been registered.");
                return;
            }

            var name = atlasPlugin.Name;

            var iconUri = displayPlugin.IconUri;
            if (iconUri != null && !iconUri.StartsWith("pack:", StringComparison.InvariantCultureIgnoreCase))
            {
                iconUri = "pack://application:,,,/" + displayPlugin.DisplayPluginType.Assembly.GetName().Name +
                          ";component/" + iconUri;
            }

            // Every plugin registers the same envelope types under its own name, and the same name
            // keys its letter types in the factory.
            this.displayRegistry.Register(name, typeof(DisplayEnvelopeView), typeof(DisplayEnvelopeViewModel));
            this.letterDisplayFactory.RegisterTypes(name, displayPlugin.View, displayPlugin.ViewModel);

            this.displayRegistry.RegisterMenu(name, atlasPlugin.DisplayName, atlasPlugin.DisplayName, iconUri);
            this.displayRegistry.RegisterToolbar(name, atlasPlugin.DisplayName, atlasPlugin.DisplayName, iconUri, true);
            // Handlers are registered on the shared envelope view-model type, so this runs again
            // with the same type for each display plugin.
            this.keyActionService.RegisterDefaultDisplayKeyHandlers(typeof(DisplayEnvelopeViewModel));

            this.selectedParameterPresenterRegistry.Register(name, typeof(IDefaultSelectedParameterPresenterView), typeof(IDefaultSelectedParameterPresenterViewModel), true);
        }
    }
}
