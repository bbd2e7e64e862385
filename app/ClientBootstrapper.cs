using Autofac;
using RENVINIX.Atlas.Api.Presentation.Workbooks;
using RENVINIX.Atlas.Client.Platform;
using RENVINIX.Atlas.Client.Presentation;
using RENVINIX.Atlas.Platform;
using RENVINIX.Atlas.Platform.Presentation.Wpf;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Docking.Interfaces;

namespace RENVINIX.Atlas.Client;

/// <summary>
/// The platform bootstrapper with the presentation and client modules and the dock site manager.
/// It touches no WPF type itself, so its container can be built where WPF cannot run.
/// </summary>
internal sealed class ClientBootstrapper : Bootstrapper
{
    /// <summary>
    /// The built container; null until Run has configured it.
    /// </summary>
    public IComponentContext Components => Container;

    protected override void OnRegisterSingletons(ContainerBuilder containerBuilder)
    {
        // One manager serves the dock sites and the layouts the workbook services duplicate.
        containerBuilder.RegisterType<AtlasDockSiteManager>()
            .As<IAtlasDockSiteManager>()
            .As<ISerialisedLayoutProvider>()
            .SingleInstance();
    }

    protected override void OnRegisterModules(ContainerBuilder containerBuilder)
    {
        containerBuilder.RegisterModule<PresentationModule>();
        containerBuilder.RegisterModule<ClientPlatformModule>();
        containerBuilder.RegisterModule<ClientPresentationModule>();
    }
}
