/*
 * Checks how the plugin initialiser groups registered plugins. A plugin on the open base joins the
 * group named ATLAS, and one on the licenced base, which names the feature "Telemetry Analysis",
 * is missing from it. The container holds only the services the initialiser and the two bases
 * need, so the test runs without the full start-up. The assembly attributes below give the test
 * assembly the description and GUID that the assembly plugin base requires.
 */
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Autofac;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Core.Autofac;
using RENVINIX.Atlas.Api.Initialisation;
using RENVINIX.Atlas.Api.Plugins;
using RENVINIX.Atlas.Platform;
using RENVINIX.Atlas.Platform.Initialisers;
using RENVINIX.Atlas.Platform.Plugins;

// A plugin assembly names itself through these attributes (AtlasAssemblyPluginBase requires them).
[assembly: AssemblyDescription("Platform tests")]
[assembly: Guid("0f8e5a0c-2b1f-4a53-9a43-6a1d3f3c2b11")]

namespace RENVINIX.Atlas.Tests.Platform
{
    /// <summary>
    /// This is the smallest plugin on the open base. Its Initialise does nothing, so the test sees
    /// only where the initialiser puts it.
    /// </summary>
    public sealed class OpenTestPlugin : AtlasAssemblyPluginBase
    {
        public OpenTestPlugin(IPluginVersion pluginVersion, IAssemblyInfoProvider assemblyInfoProvider)
            : base(pluginVersion, assemblyInfoProvider)
        {
        }

        public override void Initialise()
        {
        }
    }

    /// <summary>
    /// Licenced plugin that passes the feature name "Telemetry Analysis" to its base; the test
    /// expects it to be absent from the group.
    /// </summary>
    public sealed class LicencedTestPlugin : AtlasLicencedPluginBase
    {
        public LicencedTestPlugin(IPluginVersion pluginVersion, IAssemblyInfoProvider assemblyInfoProvider, ILicenceService licenceService)
            : base(pluginVersion, assemblyInfoProvider, licenceService, "Telemetry Analysis")
        {
        }
    }

    public class PluginInitialisationTests
    {
        [Fact]
        public void OpenPluginJoinsTheAtlasGroupAndLicencedPluginIsRefused()
        {
            using (var platform = new PlatformContainer(b =>
            {
                b.RegisterSingleInstance<AtlasPluginManager, IAtlasPluginManager>();
                b.RegisterSingleInstance<LicenceService, ILicenceService>();
                b.RegisterSingleInstance<AssemblyInfoProvider, IAssemblyInfoProvider>();
                b.RegisterType<PluginVersion, IPluginVersion>();
                // Registering just this one initialiser type makes it the only IInitialise, which
                // the Single call below relies on.
                b.RegisterTypes(typeof(AtlasPluginInitialiser)).As<IInitialise>();
                // Both plugins are registered under the same interface, so the initialiser
                // receives them together and has to tell them apart itself.
                b.RegisterType<OpenTestPlugin>().As<IAtlasPlugin>();
                b.RegisterType<LicencedTestPlugin>().As<IAtlasPlugin>();
            }))
            {
                var initialiser = platform.Resolve<System.Collections.Generic.IEnumerable<IInitialise>>().Single();
                // The status is Success even though the licenced plugin is left out, so leaving
                // that plugin out does not count as a failed initialisation.
                Assert.Equal(InitialisationStatus.Success, initialiser.Initialise().Status);

                // Only one group exists, and it holds only the open plugin.
                var group = platform.Resolve<IAtlasPluginManager>().GetAllPluginGroups().Single();
                Assert.Equal("ATLAS", group.Name);
                Assert.IsType<OpenTestPlugin>(Assert.Single(group.AtlasPlugins));
            }
        }
    }
}
