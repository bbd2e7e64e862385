/*
 * Runs the container plugins that dependency injection supplies, under the "Containers" group of
 * the plugin manager. The plugins and logger go to the shared base class, and Initialise hands the
 * group name and manager to the base InitialisePlugins. Initialise returns Success whenever that
 * call returns normally.
 */
using System.Collections.Generic;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Initialisation;
using RENVINIX.Atlas.Api.Plugins;
using RENVINIX.Atlas.Platform.Interfaces.Initialisation;
using RENVINIX.Atlas.Platform.Properties;

namespace RENVINIX.Atlas.Platform.Initialisers
{
    internal sealed class AtlasContainerPluginInitialiser : PluginInitialiserBase, IAtlasContainerPluginInitialiser
    {
        private readonly IAtlasPluginManager atlasPluginManager;

        /// <summary>
        /// The container plugins reach the base in the order the container enumerates them, with no
        /// sorting, unlike the general plugin initialiser below.
        /// </summary>
        public AtlasContainerPluginInitialiser(
            IAtlasPluginManager atlasPluginManager,
            IEnumerable<IAtlasContainerPlugin> atlasContainerPlugins,
            ILogger logger)
            : base(logger, atlasContainerPlugins)
        {
            this.atlasPluginManager = atlasPluginManager;
        }

        public Priority InitialisationPriority => Priority.Low;

        public string InitialisationText => PlatformResources.InitialisationTextAtlasContainerPluginInitialiser;

        public InitialisationResult Initialise()
        {
            // The group name is a literal string here, while the general plugin initialiser takes
            // its group name from resources.
            this.InitialisePlugins("Containers", atlasPluginManager);
            return InitialisationResult.Success;
        }
    }
}
