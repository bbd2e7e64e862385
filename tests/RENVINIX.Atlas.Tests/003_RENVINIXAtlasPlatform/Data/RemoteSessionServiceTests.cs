namespace RENVINIX.Atlas.Tests.Platform.Data;

using RENVINIX.Atlas.Api.Data.DataSource;
using RENVINIX.Atlas.Api.Search;
using RENVINIX.Atlas.Platform.Data.DataSource;
using RENVINIX.Atlas.Platform.RTA;
using RENVINIX.Atlas.Tests.Api;
using RTA.LoopbackService;

public sealed class RemoteSessionServiceTests : IDisposable
{
    private readonly LoopbackRtaService service;
    private readonly ServiceConnection connection = new(Guid.NewGuid());
    private readonly RTASessionManagerProvider provider = new();
    private readonly RTASessionQueryService queries;

    public RemoteSessionServiceTests()
    {
        var folder = SessionFiles.NewFolder();
        SessionFiles.Write(folder, "Run 1");
        SessionFiles.Write(folder, "Warmup");
        this.service = new LoopbackRtaService(SqlRaceSessionSource.ForPaths(new[] { folder }));
        this.connection.Config = new ServiceConfig(this.service.Start());
        this.queries = new RTASessionQueryService(new TestSignalBus(), this.provider);
    }

    [Fact]
    public async Task TheServiceListsItsSessionsAndFindsOneByIdentity()
    {
        Assert.True(await this.queries.IsServiceAvailableAsync(this.connection));
        var all = await this.queries.ListSessionsAsync(this.connection, 10);
        Assert.Equal(new[] { "Run 1", "Warmup" }, all.Select(s => s.Identifier).OrderBy(s => s));

        var runs = await this.queries.ListSessionsAsync(this.connection, 10, new Expression { Keywords = "Run" });
        var run = Assert.Single(runs);
        var found = await this.queries.FindSessionByIdentityAsync(this.connection, run.Identity);
        Assert.Equal(run.Key, found.Key);
    }

    public void Dispose()
    {
        this.provider.Dispose();
        this.service.Dispose();
    }
}
