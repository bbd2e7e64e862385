/*
 * Registers the tutorial plugin as the single IAtlasDisplayPlugin instance. The display view and
 * view model are registered as their own types, which Autofac creates anew for each resolve.
 */
using System.ComponentModel.Composition;
using Autofac;
using Autofac.Core;
using RENVINIX.Atlas.Api.Presentation.Plugins;
using RENVINIX.Atlas.Plugins.Tutorials.HelloConsole.ViewModels;
using RENVINIX.Atlas.Plugins.Tutorials.HelloConsole.Views;

namespace RENVINIX.Atlas.Plugins.Tutorials.HelloConsole
{
    /// <summary>
    /// Exported so the platform's plugin loading finds this assembly's registrations.
    /// </summary>
    [Export(typeof(IModule))]
    public class PluginModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<Plugin>().As<IAtlasDisplayPlugin>().SingleInstance();
            builder.RegisterType<HelloConsoleDisplayView>();
            builder.RegisterType<HelloConsoleDisplayViewModel>();
        }
    }
}
