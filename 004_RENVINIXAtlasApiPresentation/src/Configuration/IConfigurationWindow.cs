using RENVINIX.Atlas.Api.Presentation.Windows;

namespace RENVINIX.Atlas.Api.Presentation.Configuration
{
    /// <summary>
    /// The window that hosts the configuration pages.
    /// </summary>
    public interface IConfigurationWindow : IWindow
    {
    }
}
