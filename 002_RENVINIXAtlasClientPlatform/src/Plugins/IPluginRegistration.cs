using RENVINIX.Atlas.Api.Plugins;
using RENVINIX.Atlas.Client.Platform.Plugins;

namespace RENVINIX.Atlas.Client.Platform.Plugins
{
    /// <summary>
    /// Register plugin components
    /// </summary>
    internal interface IPluginRegistration
    {
        /// <summary>
        /// Register the plugin
        /// </summary>
        /// <param name="plugin"></param>
        void Register(IAtlasPlugin plugin);
    }
}
