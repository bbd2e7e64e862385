using RENVINIX.Atlas.Api.Plugins;
using RENVINIX.Atlas.Api.Presentation.Plugins;
using RENVINIX.Atlas.Client.Platform.Plugins;
using RENVINIX.Atlas.Api;
using System;
using System.Reflection;

namespace RENVINIX.Atlas.Client.Presentation.Plugins
{
    /// <summary>
    /// Subclasses get self-registration on Initialise; an override that skips base.Initialise()
    /// leaves the plugin unregistered. The plugin is its own <see cref="IDisplayPlugin"/>, read from
    /// its <see cref="DisplayPluginAttribute"/>.
    /// </summary>
    public abstract class DisplayPlugin : AtlasAssemblyPluginBase, IAtlasDisplayPlugin, IDisplayPlugin
    {
        private readonly IPluginRegistration pluginRegistration;

        private protected DisplayPlugin(IPluginVersion pluginVersion, IAssemblyInfoProvider assemblyInfoProvider, IPluginRegistration pluginRegistration)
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

        public Type DisplayPluginType => this.GetType();

        public string IconUri => this.GetType().GetCustomAttribute<DisplayPluginAttribute>()?.IconUri;

        public Type View => this.GetType().GetCustomAttribute<DisplayPluginAttribute>()?.View;

        public Type ViewModel => this.GetType().GetCustomAttribute<DisplayPluginAttribute>()?.ViewModel;
    }
}
