/*
 * Initialises every injected recorder plugin, registers each one that succeeds with the plugin
 * manager under the tools group name, and then resolves the recorders service from the container.
 * Plugin failures are caught one at a time and logged, so a bad plugin stops neither the other
 * plugins nor the startup run. Normal priority places it among the ordinary initialisers, which
 * the system initialiser runs in descending priority order.
 */
using Autofac.Core;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Initialisation;
using RENVINIX.Atlas.Api.Plugins;
using RENVINIX.Atlas.Api.Recorders;
using RENVINIX.Atlas.Platform.Interfaces.Initialisation;
using RENVINIX.Atlas.Platform.Properties;

namespace RENVINIX.Atlas.Platform.Initialisers
{
    internal sealed class AtlasRecorderPluginInitialiser : IAtlasRecorderPluginInitialiser
    {
        private readonly IComponentResolver componentResolver;
        private readonly IAtlasPluginManager atlasPluginManager;
        private readonly IEnumerable<IAtlasRecorderPlugin> atlasRecorderPlugins;
        private readonly ILogger logger;

        public AtlasRecorderPluginInitialiser(IComponentResolver componentResolver, IAtlasPluginManager atlasPluginManager, IEnumerable<IAtlasRecorderPlugin> atlasRecorderPlugins, ILogger logger)
        {
            this.componentResolver = componentResolver;
            this.atlasPluginManager = atlasPluginManager;
            this.atlasRecorderPlugins = atlasRecorderPlugins;
            this.logger = logger;
        }

        public Priority InitialisationPriority => Priority.Normal;
        public string InitialisationText => PlatformResources.InitialisationTextAtlasRecorderPluginInitialiser;

        public InitialisationResult Initialise()
        {
            var result = InitialisePlugins(PlatformResources.PluginManagerGroupTools, atlasPluginManager);

            if (result.Status != InitialisationStatus.Success)
                return result;

            // Resolved only after the plugins have been initialised and registered, so whatever
            // construction this triggers already sees them. The returned instance itself is not
            // kept.
            componentResolver.Resolve<IRecordersService>();
            return result;
        }

        private InitialisationResult InitialisePlugins(string groupName, IAtlasPluginManager atlasPluginManager)
        {
            foreach (var plugin in atlasRecorderPlugins)
            {
                logger.Debug("Starting initialisation of recorder plugin: {0}", plugin.Name);

                try
                {
                    // If Initialise throws, the Add below is skipped, so a failed plugin is never
                    // registered with the manager.
                    plugin.Initialise();

                    // With a null manager the plugin is still initialised, but it is registered
                    // nowhere.
                    atlasPluginManager?.Add(groupName, plugin);

                    logger.Debug("Finished initialisation of plugin: {0}", plugin.Name);
                }
                catch (Exception ex)
                {
                    string message = string.Format("Failed to initialise recorder plugin: {0}", plugin.Name);
                    logger.Debug(message, ex);
                }
            }

            return InitialisationResult.Success;
        }
    }
}
