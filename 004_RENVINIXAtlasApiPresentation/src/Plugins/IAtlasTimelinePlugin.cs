using RENVINIX.Atlas.Api.Plugins;

namespace RENVINIX.Atlas.Api.Presentation.Plugins
{
    /// <summary>
    /// Represents a plugin that can expose the timeline.
    /// The plugin exposes two method calls for registering and unregistering menu items.  Clients to plugin code
    /// will need to remove any and all menu items which
    /// they have added to the client menu by using the register and unregister method
    /// MenuItems exposed in the IAtlasPlugin interface.
    /// </summary>
    public interface IAtlasTimelinePlugin : IAtlasPlugin
    {
        /// <summary>
        /// Opens the timeline.
        /// </summary>
        void Show();
    }
}
