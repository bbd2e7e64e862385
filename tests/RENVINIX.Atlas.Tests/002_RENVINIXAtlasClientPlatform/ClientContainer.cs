using System.Reflection;
using Autofac;
using RENVINIX.Atlas.Client.Platform;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Platform;

namespace RENVINIX.Atlas.Tests.ClientPlatform;

/// <summary>
/// The program's container as the start builds it: the platform Bootstrapper's registrations with
/// ClientPlatformModule beside them, built without Initialize (the licence check refuses).
/// </summary>
internal sealed class ClientContainer : Bootstrapper, IDisposable
{
    public ClientContainer()
    {
        Environment = new AtlasEnvironmentInfoProvider(Root);
        Run(false);
    }

    /// <summary>The user's folders, moved under a temporary folder.</summary>
    public string Root { get; } = Path.Combine(Path.GetTempPath(), "atlas-tests-" + Guid.NewGuid().ToString("N"));

    public IAtlasEnvironmentInfoProvider Environment { get; }

    public IContainer Built => Container;

    public T Resolve<T>() => Container.Resolve<T>();

    public void Dispose()
    {
        Container.Dispose();

        try
        {
            Directory.Delete(Root, true);
        }
        catch (IOException)
        {
        }
    }

    protected override void OnRegisterModules(ContainerBuilder containerBuilder)
    {
        containerBuilder.RegisterModule<ClientPlatformModule>();
        containerBuilder.RegisterInstance(Environment);
        // The program allows one telemetry client a process; the platform tests' container holds it.
        containerBuilder.RegisterInstance(RENVINIX.Atlas.Tests.Api.Fake<RENVINIX.Atlas.Platform.Diagnostics.AppInsights.ITelemetryClient>.Create().Object);
    }

    /// <summary>
    /// The presentation services the session controllers take, registered by 007's
    /// PresentationModule, are WPF-bound (dialogs, dispatcher): here they are stand-ins that refuse
    /// every call.
    /// </summary>
    protected override void OnRegisterSingletons(ContainerBuilder containerBuilder)
    {
        containerBuilder.RegisterInstance(Refusing<RENVINIX.Atlas.Api.Presentation.Workbooks.IWorkbookService>());
        containerBuilder.RegisterInstance(Refusing<RENVINIX.Atlas.Api.Presentation.Displays.IActiveDisplayManager>());
        containerBuilder.RegisterInstance(Refusing<RENVINIX.Atlas.Api.AxisMapping.IXAxisMappingsController>());

        // 007's own services that are not WPF-bound; internal to 007, so named here.
        var presentation = Assembly.Load("RENVINIX.Atlas.Platform.Presentation.Wpf");
        containerBuilder.RegisterType(presentation.GetType("RENVINIX.Atlas.Platform.Presentation.Wpf.Configuration.PerformanceSettingsProvider", true))
            .As<RENVINIX.Atlas.Api.Presentation.Configuration.IPerformanceSettingsProvider>().SingleInstance();
    }

    private static T Refusing<T>() where T : class => DispatchProxy.Create<T, RefusingProxy>();

    public class RefusingProxy : DispatchProxy
    {
        protected override object Invoke(MethodInfo targetMethod, object[] args) =>
            targetMethod.Name == nameof(IDisposable.Dispose) ? null : throw new NotSupportedException(targetMethod.DeclaringType.Name + "." + targetMethod.Name + " is WPF-bound");
    }
}
