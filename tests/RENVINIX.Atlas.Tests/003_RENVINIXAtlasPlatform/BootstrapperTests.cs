using System;
using System.IO;
using Autofac;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Configuration;
using RENVINIX.Atlas.Api.Search;
using RENVINIX.Atlas.Platform;
using RENVINIX.Atlas.Platform.Aliasing;
using RENVINIX.Atlas.Platform.Interfaces;

namespace RENVINIX.Atlas.Tests.Platform
{
    public class BootstrapperTests
    {
        private sealed class TestBootstrapper : Bootstrapper
        {
            public IContainer Built => Container;
        }

        [Fact]
        public void RunWithoutStartingBuildsTheContainerTheServicesComeFrom()
        {
            var root = Path.Combine(Path.GetTempPath(), "atlas-tests-" + Guid.NewGuid().ToString("N"));
            try
            {
                var environment = new AtlasEnvironmentInfoProvider(root);
                var bootstrapper = new TestBootstrapper();
                bootstrapper.ContainerConfigured += (sender, builder) => builder.RegisterInstance<IAtlasEnvironmentInfoProvider>(environment);

                bootstrapper.Run(false);

                var container = bootstrapper.Built;
                Assert.NotNull(container);
                Assert.True(container.Resolve<IConfigurationService>().TryGetBooleanValue("General", "Data", "Data Backfilling Enabled", out _));
                Assert.True(File.Exists(environment.UserConfigFilePath));
                var connections = container.Resolve<IDatabaseConnectionConfigurationService>();
                connections.Initialize();
                connections.Load();
                Assert.Contains(connections.DatabaseConnections, x => x.IsSqlite);
                Assert.NotNull(container.Resolve<IParameterFilterService>());
                Assert.NotNull(container.Resolve<IFileSerializer>());
                Assert.NotNull(container.Resolve<IAliasingController>());
            }
            finally
            {
                if (Directory.Exists(root))
                {
                    Directory.Delete(root, true);
                }
            }
        }
    }
}
