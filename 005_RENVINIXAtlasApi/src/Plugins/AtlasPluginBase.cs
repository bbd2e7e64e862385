using System;

namespace RENVINIX.Atlas.Api.Plugins
{
    /// <summary>
    /// Base class for RENVINIX plugins.
    /// </summary>
    /// <seealso cref="IAtlasPlugin" />
    public abstract class AtlasPluginBase : IAtlasPlugin
    {
        private readonly IPluginVersion pluginVersion;

        /// <summary>
        /// Initializes a new instance of the <see cref="AtlasPluginBase" /> class.
        /// </summary>
        /// <param name="pluginVersion">The plugin version.</param>
        /// <param name="assemblyInfoProvider">The assembly information provider.</param>
        protected AtlasPluginBase(IPluginVersion pluginVersion, IAssemblyInfoProvider assemblyInfoProvider)
        {
            // Every plugin starts enabled; callers may switch it off later.
            IsEnabled = true;
            this.pluginVersion = pluginVersion;
            // The concrete plugin type is passed rather than AtlasPluginBase. The version
            // properties below only forward to this object, and a null pluginVersion throws here.
            this.pluginVersion.Initialise(GetType(), assemblyInfoProvider);
        }

        #region Implementation of IAtlasPlugin

        /// <inheritdoc />
        public string AssemblyFileVersion => pluginVersion.AssemblyFileVersion;

        /// <inheritdoc />
        public string AssemblyVersion => pluginVersion.AssemblyVersion;

        /// <inheritdoc />
        public abstract Guid Identifier { get; }

        /// <inheritdoc />
        public bool IsEnabled { get; set; }

        /// <inheritdoc />
        public abstract string Name { get; protected set; }

        /// <inheritdoc />
        public abstract string DisplayName { get; protected set; }

        /// <inheritdoc />
        public abstract void Initialise();

        #endregion
    }
}
