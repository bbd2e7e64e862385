namespace RENVINIX.Atlas.Api.Plugins
{
    /// <summary>
    /// Describes a container plugin used to display various views in a tabbed format.
    /// </summary>
    /// <seealso cref="AtlasPluginBase" />
    /// <seealso cref="IAtlasContainerPlugin" />
    public abstract class AtlasContainerPluginBase : AtlasPluginBase, IAtlasContainerPlugin
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AtlasContainerPluginBase" /> class.
        /// </summary>
        /// <param name="pluginVersion">The plugin version.</param>
        /// <param name="assemblyInfoProvider">The assembly information provider.</param>
        protected AtlasContainerPluginBase(IPluginVersion pluginVersion, IAssemblyInfoProvider assemblyInfoProvider) : base(pluginVersion, assemblyInfoProvider)
        {
        }
    }
}
