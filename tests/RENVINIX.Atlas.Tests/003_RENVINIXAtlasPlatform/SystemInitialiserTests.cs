/*
 * Checks start-up: the system initialiser runs its IInitialise steps in priority order, goes on
 * past non-fatal errors and throws at the first fatal result, and the folder initialiser succeeds
 * with no log folder setting. The ordering test gets a BootstrapperContainer through the xUnit
 * collection fixture and hands its steps to the resolved initialiser as a typed parameter. Step
 * and Recorded append their names to one shared list, which records which steps ran and in what
 * order.
 */
namespace RENVINIX.Atlas.Tests.Platform;

using Autofac;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Configuration;
using RENVINIX.Atlas.Api.Exceptions;
using RENVINIX.Atlas.Api.Initialisation;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Platform.Diagnostics;
using RENVINIX.Atlas.Platform.Initialisers;
using RENVINIX.Atlas.Platform.Interfaces.Data.Adapters;
using RENVINIX.Atlas.Platform.Interfaces.Initialisation;

/// <summary>
/// The collection attribute makes xUnit pass the shared BootstrapperContainer to this class's
/// constructor.
/// </summary>
[Collection(BootstrapperCollection.Name)]
public class SystemInitialiserTests
{
    private readonly BootstrapperContainer platform;

    public SystemInitialiserTests(BootstrapperContainer platform)
    {
        this.platform = platform;
    }

    [Fact]
    public void StartRunsTheStepsHighestPriorityFirstAndStopsAtTheFirstFatalResult()
    {
        var ran = new List<string>();
        var c = platform.Container;
        // No file session watcher service nor connection controllers: the licence refusal returns
        // before the watchers and connections start, and the service needs the WPF part's
        // performance settings.
        var sqlRace = new SqlRaceInitialiser(c.Resolve<ILogger>(), c.Resolve<ISessionManagerAdapter>(), c.Resolve<IFileSessionManagerAdapter>(), c.Resolve<IFileSessionWatcherAdapter>(), null, c.Resolve<ISqlRaceCoreAdapter>(), c.Resolve<ISqlRaceLogManager>(), c.Resolve<RENVINIX.Atlas.Platform.Data.SQLite.ISqliteConfigurationService>(), null, null);
        var sessionData = new Recorded("session data", sqlRace, ran);
        var steps = new IInitialise[]
        {
            new Step("low", Priority.Low, InitialisationResult.Success, ran),
            new Step("fatal", Priority.Normal, new InitialisationResult(InitialisationStatus.FatalError, "broken"), ran),
            sessionData,
            new Step("lowest", Priority.Lowest, InitialisationResult.Success, ran),
        };
        // The TypedParameter gives the initialiser this array in place of the registered steps.
        var systemInitialiser = platform.Container.Resolve<ISystemInitialiser>(new TypedParameter(typeof(IEnumerable<IInitialise>), steps));

        var fatal = Assert.Throws<FatalInitialisationException>(() => systemInitialiser.Start());

        // The licence server replacement refuses, which the session-data step reports as a
        // non-fatal error, so start-up goes on to the fatal step and stops there.
        Assert.Equal(new[] { "session data", "fatal" }, ran);
        // low and lowest never appear in ran because Start stops at the fatal Normal step, and the
        // order shows the SqlRace step sorts above Normal.
        Assert.Equal("broken", fatal.InitialisationResult.ErrorMessage);
        // The session-data status is read from Recorded, since the exception carries the fatal
        // step's result.
        Assert.Equal(InitialisationStatus.Error, sessionData.Result.Status);
        Assert.False(sessionData.Result.IsFatalError);
    }

    /// <summary>
    /// A missing log folder setting comes back empty, which names no folder to create.
    /// </summary>
    [Fact]
    public void FolderInitialiserWithoutALogFolderSettingCreatesTheOtherFolders()
    {
        // A separate PlatformContainer gives this test its own environment and configuration,
        // apart from the shared bootstrapper.
        using var user = new PlatformContainer();
        var folders = new FolderInitialiser(user.Resolve<IFileSystemProvider>(), user.Resolve<IConfigurationService>(), user.Environment, user.Resolve<ILogger>());

        Assert.Equal(InitialisationStatus.Success, folders.Initialise().Status);
        Assert.True(Directory.Exists(user.Environment.WorkbooksFolderPath));
    }

    /// <summary>
    /// Test step with a fixed priority and result that records its name in the shared list when
    /// run.
    /// </summary>
    private sealed class Step : IInitialise
    {
        private readonly string name;
        private readonly InitialisationResult result;
        private readonly List<string> ran;

        public Step(string name, Priority priority, InitialisationResult result, List<string> ran)
        {
            this.name = name;
            InitialisationPriority = priority;
            this.result = result;
            this.ran = ran;
        }

        public Priority InitialisationPriority { get; }

        public string InitialisationText => name;

        public InitialisationResult Initialise()
        {
            ran.Add(name);
            return result;
        }
    }

    /// <summary>
    /// Wraps a real initialiser, taking its priority and text so it sorts as that step would,
    /// records its own name when run and keeps the inner result for assertions after Start has
    /// thrown.
    /// </summary>
    private sealed class Recorded : IInitialise
    {
        private readonly string name;
        private readonly IInitialise inner;
        private readonly List<string> ran;

        public Recorded(string name, IInitialise inner, List<string> ran)
        {
            this.name = name;
            this.inner = inner;
            this.ran = ran;
        }

        public Priority InitialisationPriority => inner.InitialisationPriority;

        public string InitialisationText => inner.InitialisationText;

        public InitialisationResult Result { get; private set; }

        public InitialisationResult Initialise()
        {
            ran.Add(name);
            Result = inner.Initialise();
            return Result;
        }
    }
}
