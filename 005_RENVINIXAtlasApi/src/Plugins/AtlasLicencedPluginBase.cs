using System;

namespace RENVINIX.Atlas.Api.Plugins
{
    /// <summary>
    /// An atlas plugin that requires a licence
    /// </summary>
    /// <seealso cref="AtlasAssemblyPluginBase" />
    public abstract class AtlasLicencedPluginBase : AtlasAssemblyPluginBase
    {
        private readonly ILicenceService licenceService;

        /// <summary>
        /// Initializes a new instance of the <see cref="AtlasLicencedPluginBase" /> class.
        /// </summary>
        /// <param name="pluginVersion">The plugin version.</param>
        /// <param name="assemblyInfoProvider">The assembly information provider.</param>
        /// <param name="licenceService">The licence service.</param>
        /// <param name="licenceOption">The name of the licence option.</param>
        protected AtlasLicencedPluginBase(IPluginVersion pluginVersion, IAssemblyInfoProvider assemblyInfoProvider, ILicenceService licenceService, string licenceOption) : base(pluginVersion, assemblyInfoProvider)
        {
            this.licenceService = licenceService;
            licenceOptionName = licenceOption;
        }

        /// <summary>
        /// Validates the licence option.
        /// </summary>
        /// <exception cref="InvalidOperationException"></exception>
        public void ValidateLicenceOption()
        {
            // Throws instead of returning a flag, so a plugin with an invalid licence option
            // cannot continue initialising.
            if (!licenceService.ValidateLicenceOption(licenceOptionName))
            {
                throw new InvalidOperationException("Plugin licence invalid.");
            }
        }

        private string licenceOptionName { get; }

        #region Overrides of AtlasPluginBase

        /// <inheritdoc />
        public override void Initialise()
        {
            // This is the only work done at initialisation; a derived override that does not call
            // base or ValidateLicenceOption skips the licence check.
            ValidateLicenceOption();
        }

        #endregion
    }
}
