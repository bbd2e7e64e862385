using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Plugins;
using System;

namespace RENVINIX.Atlas.Platform.Plugins
{
    /// <summary>
    /// Version strings are null until Initialise runs.
    /// </summary>
    internal sealed class PluginVersion : IPluginVersion
    {
        public string AssemblyFileVersion
        {
            get;
            private set;
        }

        public string AssemblyVersion
        {
            get;
            private set;
        }
        /// <summary>
        /// Both values come from the provider's executing-assembly calls and are set only here.
        /// </summary>
        public void Initialise(Type type, IAssemblyInfoProvider assemblyInfoProvider)
        {
            AssemblyFileVersion = assemblyInfoProvider.GetExecutingAssemblyFileVersion();
            AssemblyVersion = assemblyInfoProvider.GetExecutingAssemblyVersion();
        }
    }
}
