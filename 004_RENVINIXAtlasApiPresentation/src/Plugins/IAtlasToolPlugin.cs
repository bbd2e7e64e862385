using RENVINIX.Atlas.Api.Plugins;

namespace RENVINIX.Atlas.Api.Presentation.Plugins;

/// <summary>
/// Represents a plugin that can perform custom operations against the Atlas Client
/// </summary>
public interface IAtlasToolPlugin : IAtlasPlugin
{
    /// <summary>
    /// Runs the tool.
    /// </summary>
    void Show();
}
