/*
 * Runs the general plugins that dependency injection supplies, under the Atlas plugin-manager
 * group named in resources. Before the plugins reach the shared base class, they are sorted by
 * type name. Initialise passes the group name and manager to the base InitialisePlugins and
 * returns Success if that call returns normally.
 */
using System.Collections.Generic;
using System.Linq;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Initialisation;
using RENVINIX.Atlas.Api.Plugins;
using RENVINIX.Atlas.Platform.Interfaces.Initialisation;
using RENVINIX.Atlas.Platform.Properties;
#pragma warning disable CS1591

namespace RENVINIX.Atlas.Platform.Initialisers
{
    internal sealed class AtlasPluginInitialiser : PluginInitialiserBase, IAtlasPluginInitialiser
    {
        private readonly IAtlasPluginManager atlasPluginManager;

        /// <summary>
        /// The plugins are sorted by assembly-qualified type name, so the order does not depend on
        /// registration order; OrderBy is deferred, so the sort runs when the base enumerates the
        /// sequence.
        /// </summary>
        public AtlasPluginInitialiser(
            IAtlasPluginManager atlasPluginManager, 
            IEnumerable<IAtlasPlugin> plugins, 
            ILogger logger)
            : base(logger, plugins.OrderBy(x => x.GetType().AssemblyQualifiedName))
        {
            this.atlasPluginManager = atlasPluginManager;
        }

        public Priority InitialisationPriority => Priority.Low;

        public string InitialisationText => PlatformResources.InitialisationTextAtlasPluginInitialiser;

        public InitialisationResult Initialise()
        {
            // Unlike the container initialiser, this takes its group name from resources.
            this.InitialisePlugins(PlatformResources.PluginManagerGroupAtlas, atlasPluginManager);
            return InitialisationResult.Success;
        }
    }
}
