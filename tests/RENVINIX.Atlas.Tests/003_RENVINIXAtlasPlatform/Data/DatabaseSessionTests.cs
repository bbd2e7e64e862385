/*
 * Covers sessions held in databases. One test finds a session through the program's SQLite
 * connection and loads it into a new compare set, one loads a session from a session reference,
 * and one handles a server that cannot be reached. The load tests write a session into the
 * database the connection names and refresh the data connections. They then wait, up to 20 s, for
 * CompositeSessionLoaded on their own set. The session service is resolved from ProgramServices,
 * and each handler reacts only to loads into its own set.
 */
namespace RENVINIX.Atlas.Tests.Platform.Data;

using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Core.Sessions;
using RENVINIX.Atlas.Api.Data.DataSource;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Configuration;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Search;
using RENVINIX.Atlas.Api.Signals;
using RENVINIX.Atlas.Platform.Data.Adapters;

public sealed class DatabaseSessionTests
{
    /// <summary>
    /// This is the upper bound on each wait for a load; WaitAsync throws TimeoutException once it
    /// passes.
    /// </summary>
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(20);
    private readonly ISessionService sessions = ProgramServices.Resolve<ISessionService>();

    [Fact]
    public async Task ASessionInAConfiguredDatabaseIsFoundThroughItsDataSourceAndLoadedIntoACompareSet()
    {
        // The program's own SQLite session database is one of the configured connections.
        var database = ProgramServices.Resolve<IConnectionManager>().GetSqliteSessionIndexingCacheConnection();
        // The GUID makes the keyword search below match only this test's session.
        var identifier = "Database run " + Guid.NewGuid().ToString("N");
        var (_, key) = SessionFiles.Write(SessionFiles.NewFolder(), identifier, database.DatabaseName);
        var connections = ProgramServices.Resolve<IDataConnectionController>();
        connections.Refresh();
        // Single requires exactly one SQLite connection among those listed.
        var source = connections.DataConnections.Single(c => c.Connection.IsSqlite);
        // The source's state is checked only after its connection state has been refreshed
        // explicitly.
        await source.RefreshConnectionState(CancellationToken.None);
        Assert.Equal(DataSourceConnectionState.Valid, source.State);

        // The search for the unique identifier must return exactly one summary, and it must be the
        // written session.
        var summary = Assert.Single(await source.GetSessionSummariesAsync(new Expression { Keywords = identifier }, CancellationToken.None, ProgramServices.Resolve<IProgressSessionProcessingStatusUpdateFactory>().Create()));
        Assert.Equal(key, summary.Key);

        var set = ProgramServices.NewSet();
        var loaded = new TaskCompletionSource<ICompositeSessionController>();
        // TrySetResult keeps the first load into this set and ignores any later one.
        this.sessions.CompositeSessionLoaded += (_, e) => { if (e.CompositeSessionContainerController == set) loaded.TrySetResult(e.CompositeSessionController); };
        // The database context carries the summary's connection string, and the empty composite
        // identifier goes with it.
        var request = ProgramServices.Resolve<ISessionLoadRequestFactory>().Create(set.InstanceIdentifier, CompositeSessionIdentifier.Empty, summary, new DatabaseSessionLoadRequestContext(summary.ConnectionString));
        // True means the request was queued; the loaded event finishes the task.
        Assert.True(this.sessions.QueueSessionLoadRequest(request, new List<string>()));
        var composite = await loaded.Task.WaitAsync(Wait);
        // One summary loaded gives one session controller, with the written key.
        var session = Assert.Single(composite.SessionControllers);
        Assert.Equal(key, session.Key);
    }

    [Fact]
    public async Task ASessionReferenceToASessionInAnOpenSessionFileLoadsThroughItsSqliteConnection()
    {
        var database = ProgramServices.Resolve<IConnectionManager>().GetSqliteSessionIndexingCacheConnection();
        var (_, key) = SessionFiles.Write(SessionFiles.NewFolder(), "Referenced run " + Guid.NewGuid().ToString("N"), database.DatabaseName);
        // The program lists its data sources once it starts (the controller's Initialise).
        ProgramServices.Resolve<IDataConnectionController>().Refresh();
        var set = ProgramServices.NewSet();
        var loaded = new TaskCompletionSource<ICompositeSessionController>();
        this.sessions.CompositeSessionLoaded += (_, e) => { if (e.CompositeSessionContainerController == set) loaded.TrySetResult(e.CompositeSessionController); };

        // As the parser makes it of "file.ssndb\key, time, before, after".
        this.sessions.SessionReferenceLoad(new SessionReference(SessionType.OpenSessionFile, string.Empty, 3_000_000_000L, 2_000_000_000L, 4_000_000_000L, database.DatabaseName.ToLower(), (Guid)key), set.InstanceIdentifier);

        // The reference named the database path in lower case and the key as a Guid, yet the load
        // must still reach the written session.
        Assert.Equal(key, Assert.Single((await loaded.Task.WaitAsync(Wait)).SessionControllers).Key);
    }

    [Fact]
    public async Task ADatabaseThatCannotBeReachedIsShownInvalidWithOneMessageAndGoesWhenItsConnectionIsRemoved()
    {
        // Initialize and then Load read the saved connection list before a connection is added.
        var configuration = ProgramServices.Resolve<IDatabaseConnectionConfigurationService>();
        configuration.Initialize();
        configuration.Load();
        // The GUID makes the database name unique, so the Single below finds only this connection.
        var server = new DatabaseConnection { ServerName = "race-server", DatabaseName = "Race" + Guid.NewGuid().ToString("N"), FriendlyName = "Race server", IsDatabaseStoredRootPath = true };
        Assert.True(configuration.AddConnection(server));
        Assert.True(configuration.Save());
        var connections = ProgramServices.Resolve<IDataConnectionController>();
        connections.Refresh();
        var source = connections.DataConnections.Single(c => c.Connection.DatabaseName == server.DatabaseName);

        var messages = new List<string>();
        // The handler may add from another thread, so the list is locked.
        using (ProgramServices.Resolve<ISignalBus>().Subscribe<StatusMessage>(m => { lock (messages) messages.Add(m.Data.Text); }))
        {
            // Two refreshes of the same source must yield only one status message naming it.
            await source.RefreshConnectionState(CancellationToken.None);
            await source.RefreshConnectionState(CancellationToken.None);
            // This gives messages sent after the refreshes time to arrive before the subscription
            // is disposed.
            await Task.Delay(200);
        }

        Assert.Equal(DataSourceConnectionState.Invalid, source.State);
        Assert.Single(messages, m => m.Contains("Race server"));

        // After the connection is removed, saved and refreshed, its data source must leave the
        // list.
        Assert.True(configuration.RemoveConnection(configuration.DatabaseConnections.Single(c => c.DatabaseName == server.DatabaseName)));
        Assert.True(configuration.Save());
        connections.Refresh();
        Assert.DoesNotContain(connections.DataConnections, c => c.Connection.DatabaseName == server.DatabaseName);
    }
}
