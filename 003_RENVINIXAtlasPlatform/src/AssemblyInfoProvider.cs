using System.Diagnostics;
using System.Reflection;
using RENVINIX.Atlas.Api;

namespace RENVINIX.Atlas.Platform
{
    /// <summary>
    /// GetVersion is the program's version (the entry assembly, or the platform when there is
    /// none); the executing-assembly versions are the platform's own.
    /// </summary>
    internal sealed class AssemblyInfoProvider : IAssemblyInfoProvider
    {
        public string GetExecutingAssemblyFileVersion()
        {
            var assembly = Assembly.GetExecutingAssembly();
            return assembly.GetCustomAttribute<AssemblyFileVersionAttribute>()?.Version
                   ?? FileVersionInfo.GetVersionInfo(assembly.Location).FileVersion;
        }

        public string GetExecutingAssemblyVersion()
        {
            return Assembly.GetExecutingAssembly().GetName().Version?.ToString();
        }

        public string GetVersion()
        {
            var assembly = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
            return assembly.GetName().Version?.ToString();
        }
    }
}
