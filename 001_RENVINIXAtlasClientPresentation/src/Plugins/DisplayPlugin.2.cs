using RENVINIX.Atlas.Api.Plugins;
using RENVINIX.Atlas.Api.Presentation.Plugins;
using RENVINIX.Atlas.Client.Platform.Plugins;
using RENVINIX.Atlas.Api;

namespace RENVINIX.Atlas.Client.Presentation.Plugins
{
    /// <summary>
    /// Subclasses get self-registration on Initialise; an override that skips base.Initialise()
    /// leaves the plugin unregistered.
    /// </summary>
    public abstract class DisplayPlugin : AtlasAssemblyPluginBase, IAtlasDisplayPlugin
    {
        private readonly IPluginRegistration pluginRegistration;

        protected DisplayPlugin(IPluginVersion pluginVersion, IAssemblyInfoProvider assemblyInfoProvider, IPluginRegistration pluginRegistration)
            : base(pluginVersion, assemblyInfoProvider)
        {
            this.pluginRegistration = pluginRegistration;
        }

        /// <summary>
        /// Registration happens here rather than in the constructor, so the plugin is only
        /// registered once the host initialises it, and only if it does.
        /// </summary>
        public override void Initialise()
        {
            this.pluginRegistration.Register(this);
        }
    }
}
