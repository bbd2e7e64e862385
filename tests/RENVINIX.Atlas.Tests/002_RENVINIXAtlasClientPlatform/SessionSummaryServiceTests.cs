/*
 * Checks that a session written into the program's SQLite session database gets a summary only
 * once its data connection is both checked and enabled. Before that, GetSessionSummary returns
 * null for the same key.
 */
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Client.Platform.Sessions;
using RENVINIX.Atlas.Tests.Platform.Data;

namespace RENVINIX.Atlas.Tests.ClientPlatform;

public class SessionSummaryServiceTests
{
    [Fact]
    public void ASessionInACheckedDatabaseIsSummarised()
    {
        using var container = new ClientContainer();
        var database = container.Resolve<RENVINIX.Atlas.Api.IConnectionManager>().GetSqliteSessionIndexingCacheConnection().DatabaseName;
        // The database's folder may not exist yet under the container's temporary root, so it is
        // created before the session is written.
        Directory.CreateDirectory(Path.GetDirectoryName(database));
        var written = SessionFiles.Write(Path.GetDirectoryName(database), "Practice 1", database);
        var connections = container.Resolve<IDataConnectionController>();
        // Refresh lists the configured connections, which makes the database appear in
        // DataConnections.
        connections.Refresh();
        var summaries = container.Resolve<ISessionSummaryService>();
        Assert.Null(summaries.GetSessionSummary(written.Key));

        var connection = Assert.Single(connections.DataConnections);
        // Both flags are set before the second lookup, which is the one that must find the
        // session.
        connection.IsChecked = true;
        connection.IsEnabled = true;
        var summary = summaries.GetSessionSummary(written.Key);

        Assert.NotNull(summary);
        Assert.Equal("Practice 1", summary.Identifier);
        Assert.Equal(written.Key, summary.Key);
    }
}
