using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Plugins;
using RENVINIX.Atlas.Client.Platform.Plugins;
using RENVINIX.Atlas.Client.Presentation.Plugins;
using RENVINIX.Atlas.Plugins.Tutorials.HelloConsole.ViewModels;
using RENVINIX.Atlas.Plugins.Tutorials.HelloConsole.Views;

namespace RENVINIX.Atlas.Plugins.Tutorials.HelloConsole
{
    /// <summary>
    /// This is the plugin that will show up on the client toolbar.
    /// </summary>
    [DisplayPlugin(View = typeof(HelloConsoleDisplayView), 
                   ViewModel = typeof(HelloConsoleDisplayViewModel),
                   // The reference to the resource image. RENVINIX client plugins contain the
                   // resource directory in the URI.
                   IconUri = IconResourcePath)]
    class Plugin : DisplayPlugin
    {
        /// <summary>
        /// Must stay a const because attribute arguments need compile-time constants. The assembly
        /// segment has to match the built assembly name, and the image must be embedded as a WPF
        /// resource, or the icon won't load.
        /// </summary>
        private const string IconResourcePath = "pack://application:,,,/RENVINIX.Atlas.Plugins.Tutorials.HelloConsole;component/Resources/Images/console.png";

        /// <summary>
        /// Only forwards its three dependencies to the DisplayPlugin base.
        /// </summary>
        public Plugin(IPluginVersion pluginVersion, IAssemblyInfoProvider assemblyInfoProvider, IPluginRegistration pluginRegistration)
            : base(pluginVersion, assemblyInfoProvider, pluginRegistration)
        {
        }
    }
}
