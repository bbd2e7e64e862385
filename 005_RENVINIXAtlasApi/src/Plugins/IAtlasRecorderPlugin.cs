namespace RENVINIX.Atlas.Api.Plugins
{
    /// <summary>
    /// A plugin that brings recorders.
    /// </summary>
    public interface IAtlasRecorderPlugin : IAtlasPlugin
    {
    }
}
