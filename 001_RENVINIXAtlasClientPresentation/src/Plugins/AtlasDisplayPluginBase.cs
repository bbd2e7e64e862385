/*
 * Atlas plugin wrapper that registers itself as a display through IPluginRegistration when
 * initialised. It carries the display plugin type it was built with, and registration uses that
 * type to match the wrapper to a registered IDisplayPlugin.
 */
using System;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Plugins;
using RENVINIX.Atlas.Api.Presentation.Plugins;
using RENVINIX.Atlas.Client.Platform.Plugins;

namespace RENVINIX.Atlas.Client.Presentation.Plugins
{
    internal abstract class AtlasDisplayPluginBase : AtlasAssemblyPluginBase, IAtlasDisplayPlugin
    {
        private readonly IPluginRegistration pluginRegistration;

        protected AtlasDisplayPluginBase(IPluginVersion pluginVersion, IAssemblyInfoProvider assemblyInfoProvider, IPluginRegistration pluginRegistration, Type displayPluginType) : base(pluginVersion, assemblyInfoProvider, displayPluginType)
        {
            this.pluginRegistration = pluginRegistration;
            this.DisplayPluginType = displayPluginType;
        }

        public override void Initialise()
        {
            // Passes the wrapper itself, which is not an IDisplayPlugin. DisplayPluginRegistration
            // therefore finds its description by DisplayPluginType.
            this.pluginRegistration.Register(this);
        }

        public Type DisplayPluginType { get; }
    }
}
