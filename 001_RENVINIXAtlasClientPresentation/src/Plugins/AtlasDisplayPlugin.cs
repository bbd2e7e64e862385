/*
 * Closes the display plugin base over a type argument, passing typeof(TDisplayPlugin) so
 * registration can find the registered IDisplayPlugin of that exact type.
 */
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Plugins;
using RENVINIX.Atlas.Client.Platform.Plugins;

namespace RENVINIX.Atlas.Client.Presentation.Plugins
{
    internal class AtlasDisplayPlugin<TDisplayPlugin> : AtlasDisplayPluginBase
        where TDisplayPlugin : IDisplayPlugin
    {
        public AtlasDisplayPlugin(IPluginVersion pluginVersion, IAssemblyInfoProvider assemblyInfoProvider, IPluginRegistration pluginRegistration) : base(pluginVersion, assemblyInfoProvider, pluginRegistration, typeof(TDisplayPlugin))
        {
        }
    }
}
