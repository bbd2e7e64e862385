using RENVINIX.Atlas.Api.Plugins;

namespace RENVINIX.Atlas.Api.Presentation.Plugins
{
    /// <summary>
    /// A plugin that adds displays; the display plugin initialiser loads these.
    /// </summary>
    public interface IAtlasDisplayPlugin : IAtlasPlugin
    {
    }
}
