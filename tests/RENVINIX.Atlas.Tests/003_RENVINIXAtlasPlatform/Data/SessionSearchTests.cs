/*
 * Exercises the session query service directly, built with a fake logger and signal bus and a null
 * third argument, against a session database file written by SessionFiles. One test writes four
 * sessions into one store, then checks the unfiltered count, a keyword search with a descending
 * sort, and lookups by single key and by key list. The other checks that a missing database file
 * throws.
 */
namespace RENVINIX.Atlas.Tests.Platform.Data;

using System.ComponentModel;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Search;
using RENVINIX.Atlas.Platform.Data.Adapters;
using RENVINIX.Atlas.Platform.Data.Sessions;
using RENVINIX.Atlas.Tests.Api;

public class SessionSearchTests
{
    private readonly SessionQueryService queryService = new(Fake<ILogger>.Create().Object, new QueryManagerAdapter(Fake<ISignalBus>.Create().Object, Fake<ILogger>.Create().Object), null);

    [Fact]
    public void SessionsInADatabaseAreFoundByKeywordAndSorted()
    {
        var folder = SessionFiles.NewFolder();
        var database = Path.Combine(folder, "store.ssndb");
        var first = SessionFiles.Write(folder, "Practice 1", database);
        var second = SessionFiles.Write(folder, "Practice 2", database);
        SessionFiles.Write(folder, "Qualifying", database);
        SessionFiles.Write(folder, "Waiting Recording", database);
        var connection = SessionFiles.ConnectionString(database);

        // Four sessions are written yet three are expected, so one of them must be left out of the
        // unfiltered listing.
        Assert.Equal(3, this.queryService.LoadSessionSummaries(connection).Count);
        // With a limit of 10, the keyword Practice and a descending sort on Identifier, Practice 2
        // comes before Practice 1, and Qualifying does not match the keyword.
        var found = this.queryService.LoadSessionSummaries(connection, 10, new Expression { Keywords = "Practice", SortField = "Identifier", SortDirection = ListSortDirection.Descending });
        Assert.Equal(new[] { "Practice 2", "Practice 1" }, found.Select(s => s.Identifier));
        Assert.Equal(first.Key, this.queryService.LoadSessionSummary(connection, first.Key).Key);
        Assert.Equal(new[] { second.Key }, this.queryService.LoadSessionSummaries(connection, new[] { second.Key }).Select(s => s.Key));
    }

    [Fact]
    public void SearchingADatabaseFileThatIsNotThereFails()
    {
        var connection = SessionFiles.ConnectionString(Path.Combine(SessionFiles.NewFolder(), "none.ssndb"));
        // The connection string names a file that was never written, and the service is expected
        // to throw FileNotFoundException.
        Assert.Throws<FileNotFoundException>(() => this.queryService.LoadSessionSummaries(connection));
    }
}
