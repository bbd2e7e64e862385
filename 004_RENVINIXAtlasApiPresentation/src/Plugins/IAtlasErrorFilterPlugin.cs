using RENVINIX.Atlas.Api.Plugins;

namespace RENVINIX.Atlas.Api.Presentation.Plugins
{
    /// <summary>
    /// Represents a plugin that connects an error filtering mechanism to the Atlas
    /// Client.
    /// </summary>
    /// <remarks>This API has been deprecated.  Injectable dependencies should be used instead.</remarks>
    public interface IAtlasErrorFilterPlugin : IAtlasPlugin
    {
        /// <summary>
        /// Opens the error filter window.
        /// </summary>
        void Show();
    }
}
