/*
 * Tests the session browser controller against the program's session services from
 * ProgramServices, using sessions written by SessionFiles. One test lists a file session by its
 * connection string and loads it into a set. The other serves a folder of sessions through a
 * loopback RTA service, queries the run, loads it and reads a parameter's samples back through the
 * parameter data access service.
 */
namespace RENVINIX.Atlas.Tests.PlatformPresentation;

using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Core.Sessions;
using RENVINIX.Atlas.Api.Data.DataSource;
using RENVINIX.Atlas.Api.Data.ParameterDataAccess;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Platform.Data.DataSource;
using RENVINIX.Atlas.Platform.Data.Sessions;
using RENVINIX.Atlas.Platform.Presentation.Wpf;
using RENVINIX.Atlas.Platform.RTA;
using RENVINIX.Atlas.Tests.Api;
using RENVINIX.Atlas.Tests.Platform.Data;
using RTA.LoopbackService;
using SELNEVO.RTA.API;

/// <summary>
/// The session browser's controller, which the session browser plugin drives: it lists and loads
/// sessions through the program's session services.
/// </summary>
public class SessionBrowserTests
{
    [Fact]
    public async Task TheSessionBrowserListsAndLoadsAFileSessionIntoASet()
    {
        // File is the path of the session just written. Its connection string is used both for
        // listing and for checking the load.
        var file = SessionFiles.Write(SessionFiles.NewFolder(), "Browser Run").File;
        var browser = Browser();

        // Exactly one summary comes back, with the identifier the file was written under.
        var listed = Assert.Single(browser.GetSessionSummaries(SessionFiles.ConnectionString(file)));
        Assert.Equal("Browser Run", listed.Identifier);
        // A source that can't be read lists nothing rather than failing the browser.
        Assert.Empty(browser.GetSessionSummaries("DbEngine=NoSuchEngine;Data Source=nowhere"));

        // LoadFileAsync hands the callback the set and the listed summary. LoadFileSession loads
        // into that set by its InstanceIdentifier, with an empty composite identifier, an empty
        // guid and no associates.
        var composite = await ProgramServices.LoadFileAsync(file, (set, summary) =>
            browser.LoadFileSession(set.InstanceIdentifier, CompositeSessionIdentifier.Empty, Guid.Empty, new List<string>(), summary, file));
        // The composite holds one controller, whose connection string is the file's.
        Assert.Equal(SessionFiles.ConnectionString(file), Assert.Single(composite.SessionControllers).ConnectionString);
    }

    [Fact]
    public async Task TheSessionBrowserLoadsAServiceSessionWithNoAssociates()
    {
        var folder = SessionFiles.NewFolder();
        SessionFiles.Write(folder, "Remote Run");
        // The service and provider are using declarations, so they are disposed when the test
        // ends, the provider first.
        using var service = new LoopbackRtaService(SqlRaceSessionSource.ForPaths(new[] { folder }));
        using var provider = new RTASessionManagerProvider();
        // The value returned by service.Start configures the connection that the query service
        // uses.
        var connection = new ServiceConnection(Guid.NewGuid()) { Config = new ServiceConfig(service.Start()) };
        // ListSessionsAsync is asked with 10. The folder holds one session, so one run comes back.
        var run = Assert.Single(await new RTASessionQueryService(new TestSignalBus(), provider).ListSessionsAsync(connection, 10));

        var composite = await ProgramServices.LoadAsync(run, null, (set, _) =>
            Browser().LoadServiceSession(set.InstanceIdentifier, CompositeSessionIdentifier.Empty, Guid.Empty, new List<string>(), run));
        // The channel is read from SessionFiles.Start over the next 1.5 s, through the composite
        // key of the session just loaded.
        var values = ProgramServices.Resolve<IPdaService>().GetCompositePda(composite.Key, "nEngine:Chassis").GetSamples(10, SessionFiles.Start, SessionFiles.Start + 1_500_000_000L);
        // Data can be longer than SampleCount, so only the first SampleCount values are compared.
        Assert.Equal(new double[] { 1000, 1001, 1002, 1003 }, values.Data.Take(values.SampleCount));
    }

    /// <summary>
    /// Each call builds a new controller over the same shared program services.
    /// </summary>
    private static SessionBrowserController Browser() =>
        new(Fake<ILogger>.Create().Object, ProgramServices.Resolve<ISessionService>(), ProgramServices.Resolve<ISessionQueryService>(),
            ProgramServices.Resolve<ISessionLoadRequestFactory>(), ProgramServices.Resolve<ISessionUnloadRequestFactory>(),
            ProgramServices.Resolve<IConnectionManager>(), ProgramServices.Resolve<IServiceConnectionController>());
}
