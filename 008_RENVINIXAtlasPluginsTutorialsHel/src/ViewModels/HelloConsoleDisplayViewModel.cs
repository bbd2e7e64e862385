using RENVINIX.Atlas.Client.Presentation.Displays;

namespace RENVINIX.Atlas.Plugins.Tutorials.HelloConsole.ViewModels
{
    /// <summary>
    /// The view model of the tutorial display; the envelope gives it its services and events.
    /// </summary>
    public class HelloConsoleDisplayViewModel : DisplayPluginViewModel
    {
    }
}
