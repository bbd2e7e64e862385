/*
 * Builds an Autofac container holding the platform services the tests resolve, with the
 * environment info provider rooted at a folder of its own so user folders and settings land there.
 * The parameterless constructor makes a unique folder under the temp path, owns it and deletes it
 * on Dispose. The root-taking constructor opens another container over an existing root and leaves
 * the folder in place, so files and settings written through one container can be read by the
 * next. Callers can add or override registrations through an optional callback that runs after the
 * defaults.
 */
using System;
using System.IO;
using Autofac;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Configuration;
using RENVINIX.Atlas.Platform;
using RENVINIX.Atlas.Platform.Configuration;
using RENVINIX.Atlas.Platform.Data.Adapters;
using RENVINIX.Atlas.Platform.Diagnostics;
using RENVINIX.Atlas.Platform.FileSystem;
using RENVINIX.Atlas.Platform.Services;
using RENVINIX.Atlas.Api.Core.Autofac;
using RENVINIX.Atlas.Api.Search;
using RENVINIX.Atlas.Platform.Aliasing;
using RENVINIX.Atlas.Platform.Interfaces;
using RENVINIX.Atlas.Platform.Modules;
using RENVINIX.Atlas.Platform.Search;
using RENVINIX.Atlas.Platform.Interfaces.FileSystem;

namespace RENVINIX.Atlas.Tests.Platform
{
    /// <summary>
    /// The Bootstrapper's registrations for the services under test (Bootstrapper.cs does not
    /// compile yet), with the user's folders moved under a temporary folder.
    /// </summary>
    internal sealed class PlatformContainer : IDisposable
    {
        /// <summary>
        /// Set only by the parameterless constructor, after the chained constructor has already
        /// built the container; it decides whether Dispose deletes Root.
        /// </summary>
        private readonly bool ownsRoot;

        /// <summary>
        /// The folder name carries a Guid in N format, so separate containers do not share a root.
        /// </summary>
        public PlatformContainer(Action<ContainerBuilder> register = null)
            : this(Path.Combine(Path.GetTempPath(), "atlas-tests-" + Guid.NewGuid().ToString("N")), register)
        {
            ownsRoot = true;
        }

        /// <summary>A second program run over the same user folders.</summary>
        public PlatformContainer(string root, Action<ContainerBuilder> register = null)
        {
            Root = root;
            Directory.CreateDirectory(Root);
            // Registered below as a single instance, so every service that takes the provider sees
            // this root.
            Environment = new AtlasEnvironmentInfoProvider(Root);

            var containerBuilder = new ContainerBuilder();
            containerBuilder.RegisterModule(new AutoFacNLogModule());
            containerBuilder.RegisterSingleInstance<FileSystemProvider, IFileSystemProvider>();
            containerBuilder.RegisterSingleInstance<FileService, IFileService>();
            containerBuilder.RegisterInstance<IAtlasEnvironmentInfoProvider>(Environment);
            containerBuilder.RegisterSingleInstance<ConnectionManager, IConnectionManager>();
            containerBuilder.RegisterSingleInstance<ConnectionManagerAdapter, IConnectionManagerAdapter>();
            containerBuilder.RegisterSingleInstance<ConfigurationService, IConfigurationService>();
            containerBuilder.RegisterSingleInstance<ConfigurationCleanupService, IConfigurationCleanupService>();
            containerBuilder.RegisterSingleInstance<RoamingAppDataConfigurationRepository, IConfigurationRepository>();
            containerBuilder.RegisterSingleInstance<DatabaseConnectionConfigurationService, IDatabaseConnectionConfigurationService>();
            containerBuilder.RegisterModule<FormattingModule>();
            containerBuilder.RegisterSingleInstance<ParameterFilterService, IParameterFilterService>();
            containerBuilder.RegisterSingleInstance<AliasingConfigurationFilePersistentService, IAliasingConfigurationPersistentService>();
            containerBuilder.RegisterSingleInstance<AliasingController, IAliasingController>();
            containerBuilder.RegisterSingleInstance<Factory<IFormatAdapter>, IFactory<IFormatAdapter>>();
            containerBuilder.RegisterSingleInstance<FileSerializer, IFileSerializer>();
            containerBuilder.RegisterSingleInstance<JsonFormatAdapter, IJsonFormatAdapter>();
            // Registered per dependency, unlike the single instances around it.
            containerBuilder.RegisterType<RENVINIX.Atlas.Platform.Diagnostics.Logger, RENVINIX.Atlas.Api.Core.Diagnostics.ILogger>();
            containerBuilder.RegisterModule<MetricsModule>();
            containerBuilder.RegisterSingleInstance<StreamWriterFactory, IStreamWriterFactory>();
            // Runs after the defaults; since Autofac's last registration for a service wins, a
            // registration made here overrides the default one.
            register?.Invoke(containerBuilder);
            Container = containerBuilder.Build();
        }

        public string Root { get; }

        public IAtlasEnvironmentInfoProvider Environment { get; }

        public IContainer Container { get; }

        public T Resolve<T>() => Container.Resolve<T>();

        public void Dispose()
        {
            // The container goes first, so the disposable services it owns are released before the
            // folder is removed.
            Container.Dispose();
            if (!ownsRoot)
            {
                return;
            }

            try
            {
                // A folder still in use raises IOException, which is swallowed so that disposal
                // does not fail the test.
                Directory.Delete(Root, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
