/*
 * Records the two version strings of the assembly that defines a plugin type.
 */
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Plugins;
using System;
using System.Reflection;

namespace RENVINIX.Atlas.Platform.Plugins
{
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
        /// Both values come from the assembly that defines the given type and are set only here.
        /// </summary>
        public void Initialise(Type type, IAssemblyInfoProvider assemblyInfoProvider)
        {
            Assembly assembly = type.Assembly;
            AssemblyFileVersionAttribute fileVersion = (AssemblyFileVersionAttribute)Attribute.GetCustomAttribute(assembly, typeof(AssemblyFileVersionAttribute));
            // Null when the assembly carries no file version attribute.
            AssemblyFileVersion = fileVersion != null ? fileVersion.Version : null;
            // Taken from the assembly's name rather than from an attribute, so it is set even
            // without a version attribute.
            AssemblyVersion = assembly.GetName().Version.ToString();
        }
    }
}
