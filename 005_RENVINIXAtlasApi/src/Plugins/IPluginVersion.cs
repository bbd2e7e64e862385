/*
 * Two assembly version strings; Initialise takes a type and an assembly info provider as their
 * inputs.
 */
using System;

namespace RENVINIX.Atlas.Api.Plugins
{
    public interface IPluginVersion
    {
        string AssemblyFileVersion { get; }
        string AssemblyVersion { get; }
        void Initialise(Type type, IAssemblyInfoProvider assemblyInfoProvider);
    }
}
