namespace RENVINIX.Atlas.Api.Plugins
{
    /// <summary>
    /// A plugin that shows its views in a tabbed container.
    /// </summary>
    public interface IAtlasContainerPlugin : IAtlasPlugin
    {
    }
}
