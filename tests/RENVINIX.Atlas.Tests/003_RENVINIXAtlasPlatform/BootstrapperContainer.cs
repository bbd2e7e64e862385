namespace RENVINIX.Atlas.Tests.Platform;

using Autofac;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Platform;

/// <summary>
/// The platform Bootstrapper, built without initialising, with the user's folders moved under a
/// temporary folder. The program makes one such container per process (AppInsightsTelemetryClient
/// allows a single instance), so the tests share one.
/// </summary>
public sealed class BootstrapperContainer : IDisposable
{
    private readonly TestBootstrapper bootstrapper;

    public BootstrapperContainer()
    {
        BaseFolder = Directory.CreateTempSubdirectory("atlas-platform-").FullName;
        bootstrapper = new TestBootstrapper();
        bootstrapper.ContainerConfigured += (_, builder) =>
            builder.RegisterInstance(new AtlasEnvironmentInfoProvider(BaseFolder)).As<IAtlasEnvironmentInfoProvider>();
        bootstrapper.Run(false);
    }

    public string BaseFolder { get; }

    public IContainer Container => bootstrapper.BuiltContainer;

    /// <summary>
    /// The container itself is left to the end of the process: disposing it fails in
    /// SessionManagerAdapter when the session engine never started (the licence is refused).
    /// </summary>
    public void Dispose()
    {
        Directory.Delete(BaseFolder, true);
    }

    private sealed class TestBootstrapper : Bootstrapper
    {
        public IContainer BuiltContainer => Container;
    }
}

[CollectionDefinition(Name)]
public sealed class BootstrapperCollection : ICollectionFixture<BootstrapperContainer>
{
    public const string Name = "Bootstrapper container";
}
