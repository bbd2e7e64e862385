using RENVINIX.Atlas.Api.Plugins;

namespace RENVINIX.Atlas.Api.Presentation.Plugins
{
    /// <summary>
    /// Represents a plugin that connects an event filtering mechanism to the Atlas
    /// Client.
    /// </summary>
    /// <remarks>This API has been deprecated.  Injectable dependencies should be used instead.</remarks>
    public interface IAtlasEventFilterPlugin : IAtlasPlugin
    {
        /// <summary>
        /// Opens the event filter window.
        /// </summary>
        void Show();
    }
}
