/*
 * The same two read-only version strings IPluginVersion exposes, without its Initialise step.
 */
namespace RENVINIX.Atlas.Api.Plugins
{
    public interface IPluginVersionInfo
    {
        string AssemblyFileVersion { get; }
        string AssemblyVersion { get; }
    }
}
