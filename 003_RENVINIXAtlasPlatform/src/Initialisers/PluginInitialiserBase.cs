/*
 * Base for initialisers that start a set of injected plugins in enumeration order. It calls
 * Initialise on each plugin and registers it in the given manager group only when that call
 * succeeds. An exception from one plugin is logged at debug level and the loop moves on, so one
 * failure never stops the rest and nothing is reported back to the caller.
 */
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Plugins;

namespace RENVINIX.Atlas.Platform.Initialisers
{
    internal abstract class PluginInitialiserBase
    {
        private readonly ILogger logger;
        private readonly IEnumerable<IAtlasPlugin> plugins;

        protected PluginInitialiserBase(ILogger logger, IEnumerable<IAtlasPlugin> plugins)
        {
            this.logger = logger;
            this.plugins = plugins;
        }

        protected void InitialisePlugins(string groupName, IAtlasPluginManager atlasPluginManager)
        {
            foreach (IAtlasPlugin plugin in plugins)
            {
                logger.Debug("Starting initialisation of plugin: {0}", plugin.Identifier);

                try
                {
                    plugin.Initialise();

                    // A null manager leaves the plugin initialised but unregistered.
                    atlasPluginManager?.Add(groupName, plugin);
                }
                catch (Exception ex)
                {
                    logger.Debug("Failed to initialise plugin {0} - error {1}", plugin.Name, ex);
                }

                logger.Debug("Finished initialisation of plugin: {0}", plugin.Name);
            }
        }
    }
}
