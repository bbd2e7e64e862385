using System.Collections.Generic;
using Autofac;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Configuration;
using RENVINIX.Atlas.Api.Core.Autofac;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Exceptions;
using RENVINIX.Atlas.Api.Initialisation;
using RENVINIX.Atlas.Api.Plugins;
using RENVINIX.Atlas.Platform;
using RENVINIX.Atlas.Platform.Configuration;
using RENVINIX.Atlas.Platform.Diagnostics.AppInsights;
using RENVINIX.Atlas.Platform.Initialisers;
using RENVINIX.Atlas.Platform.Interfaces.Initialisation;
using RENVINIX.Atlas.Platform.Plugins;
using RENVINIX.Atlas.Platform.Signals;
using RENVINIX.Atlas.Platform.Diagnostics;
using RENVINIX.Atlas.Platform.Interfaces.Data.Adapters;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Tests.Api;

namespace RENVINIX.Atlas.Tests.Platform
{
    public class SystemInitialiserTests
    {
        private sealed class StepInitialiser : IInitialise
        {
            private readonly List<string> ran;
            private readonly InitialisationResult result;

            public StepInitialiser(string name, Priority priority, InitialisationResult result, List<string> ran)
            {
                InitialisationText = name;
                InitialisationPriority = priority;
                this.result = result;
                this.ran = ran;
            }

            public Priority InitialisationPriority { get; }

            public string InitialisationText { get; }

            public InitialisationResult Initialise()
            {
                ran.Add(InitialisationText);
                return result;
            }
        }

        [Fact]
        public void InitialisersRunByPriorityAndAFatalResultStopsStartUp()
        {
            var ran = new List<string>();
            var licence = new InitialisationResult(InitialisationStatus.Error, "licensing server");
            var fatal = new InitialisationResult(InitialisationStatus.FatalError, "broken");
            using (var platform = new PlatformContainer(b =>
            {
                b.RegisterSingleInstance<SignalBus, ISignalBus>();
                b.RegisterSingleInstance<SystemEnvironmentInfoProvider, ISystemEnvironmentInfoProvider>();
                b.RegisterSingleInstance<AssemblyInfoProvider, IAssemblyInfoProvider>();
                b.RegisterSingleInstance<InitialisationStatusCoordinator, IInitialisationStatusCoordinator>();
                b.RegisterSingleInstance<ShutdownProcessRegistry, IShutdownProcessRegistry>();
                b.RegisterSingleInstance<AppInsightsTelemetryClient, ITelemetryClient>();
                b.RegisterSingleInstance<TelemetryClientAdapterFactory, ITelemetryClientAdapterFactory>();
                b.RegisterSingleInstance<MetricTelemetryFactory, IMetricTelemetryFactory>();
                b.RegisterSingleInstance<UniqueUserIdProvider, IUniqueUserIdProvider>();
                b.RegisterSingleInstance<RegistryAdapter, IRegistryAdapter>();
                b.RegisterSingleInstance<LicenceService, ILicenceService>();
                b.RegisterSingleInstance<AtlasPluginManager, IAtlasPluginManager>();
                b.RegisterType<SystemInitialiser, ISystemInitialiser>();
                b.RegisterInstance<IInitialise>(new StepInitialiser("tracer", Priority.Lowest, InitialisationResult.Success, ran));
                b.RegisterInstance<IInitialise>(new StepInitialiser("plugins", Priority.Low, fatal, ran));
                b.RegisterInstance<IInitialise>(new StepInitialiser("session data", Priority.Critical, licence, ran));
                b.RegisterInstance<IInitialise>(new StepInitialiser("folders", Priority.Normal, InitialisationResult.Success, ran));
            }))
            {
                Assert.False(platform.Resolve<ITelemetryClient>().IsEnabled);

                var exception = Assert.Throws<FatalInitialisationException>(() => platform.Resolve<ISystemInitialiser>().Start());

                Assert.Equal(new[] { "session data", "folders", "plugins" }, ran);
                Assert.Same(fatal, exception.InitialisationResult);
            }
        }

        [Fact]
        public void SessionDataLicenceRefusalGivesTheLicensingErrorStatus()
        {
            using (var platform = new PlatformContainer(b =>
            {
                b.RegisterSingleInstance<SignalBus, ISignalBus>();
                b.RegisterSingleInstance<SqlRaceCoreAdapter, ISqlRaceCoreAdapter>();
                b.RegisterSingleInstance<SqlRaceLogManager, ISqlRaceLogManager>();
                // The session adapters are reached only once the library has started.
                b.RegisterInstance(Fake<ISessionManagerAdapter>.Create().Object);
                b.RegisterInstance(Fake<IFileSessionManagerAdapter>.Create().Object);
                b.RegisterInstance(Fake<IFileSessionWatcherAdapter>.Create().Object);
                b.RegisterInstance(Fake<IFileSessionWatcherService>.Create().Object);
                b.RegisterTypes(typeof(SqlRaceInitialiser)).As<IInitialise>();
            }))
            {
                var initialiser = Assert.Single(platform.Resolve<IEnumerable<IInitialise>>());
                Assert.Equal(Priority.Critical, initialiser.InitialisationPriority);

                var result = initialiser.Initialise();

                Assert.Equal(InitialisationStatus.Error, result.Status);
                Assert.False(result.IsFatalError);
                Assert.StartsWith("ATLAS has failed to establish communication with the licensing server", result.ErrorMessage);
            }
        }
    }
}
