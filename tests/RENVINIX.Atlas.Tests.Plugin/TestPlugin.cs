/*
 * Declares a plugin that adds no behaviour of its own. The MEF-exported Autofac module registers
 * TestPlugin as the container's single IAtlasPlugin instance. TestPlugin passes its version and
 * assembly info to its base class and does nothing when Initialise is called.
 */
using System.ComponentModel.Composition;
using Autofac;
using Autofac.Core;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Plugins;

namespace RENVINIX.Atlas.Tests.Plugin
{
    /// <summary>
    /// Exported so the platform's plugin loading finds this assembly's registrations.
    /// </summary>
    [Export(typeof(IModule))]
    public class PluginModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            // SingleInstance makes every resolve of IAtlasPlugin through this registration return
            // the same TestPlugin.
            builder.RegisterType<TestPlugin>().As<IAtlasPlugin>().SingleInstance();
        }
    }

    public sealed class TestPlugin : AtlasAssemblyPluginBase
    {
        public TestPlugin(IPluginVersion pluginVersion, IAssemblyInfoProvider assemblyInfoProvider)
            : base(pluginVersion, assemblyInfoProvider)
        {
        }

        public override void Initialise()
        {
        }
    }
}
