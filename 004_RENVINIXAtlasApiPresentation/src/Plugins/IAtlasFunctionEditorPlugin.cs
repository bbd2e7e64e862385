using RENVINIX.Atlas.Api.Plugins;

namespace RENVINIX.Atlas.Api.Presentation.Plugins
{
    /// <summary>
    /// Represents a plugin that can expose the function editors. The Atlas
    /// client exposes a mechanism for plugins to add or remove menu and toolbar entries.
    /// Plugins will need to remove any and all menu items which
    /// they have added to the Client menu or Toolbar.  The register and unregister menu methods
    /// are provided in the IAtlasPlugin and return type is IDataNodeMenuItemViewModel implementation.
    /// </summary>
    public interface IAtlasFunctionEditorPlugin : IAtlasPlugin
    {
        /// <summary>
        /// Opens the function editor.
        /// </summary>
        void Show();
    }
}
