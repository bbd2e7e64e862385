namespace RENVINIX.Atlas.Tests.PlatformPresentation;

using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Core.Sessions;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Platform.Presentation.Wpf;
using RENVINIX.Atlas.Tests.Api;
using RENVINIX.Atlas.Tests.Platform.Data;

/// <summary>
/// The session browser's controller, which the session browser plugin drives: it lists and loads
/// sessions through the program's session services.
/// </summary>
public class SessionBrowserTests
{
    [Fact]
    public async Task TheSessionBrowserListsAndLoadsAFileSessionIntoASet()
    {
        var file = SessionFiles.Write(SessionFiles.NewFolder(), "Browser Run").File;
        var sessions = ProgramServices.Resolve<ISessionService>();
        var browser = new SessionBrowserController(Fake<ILogger>.Create().Object, sessions, ProgramServices.Resolve<ISessionQueryService>(),
            ProgramServices.Resolve<ISessionLoadRequestFactory>(), ProgramServices.Resolve<ISessionUnloadRequestFactory>(),
            ProgramServices.Resolve<IConnectionManager>(), ProgramServices.Resolve<IServiceConnectionController>());

        var listed = Assert.Single(browser.GetSessionSummaries(SessionFiles.ConnectionString(file)));
        Assert.Equal("Browser Run", listed.Identifier);
        // A source that can't be read lists nothing rather than failing the browser.
        Assert.Empty(browser.GetSessionSummaries("DbEngine=NoSuchEngine;Data Source=nowhere"));

        var composite = await ProgramServices.LoadFileAsync(file, (set, summary) =>
            browser.LoadFileSession(set.InstanceIdentifier, CompositeSessionIdentifier.Empty, Guid.Empty, new List<string>(), summary, file));
        Assert.Equal(SessionFiles.ConnectionString(file), Assert.Single(composite.SessionControllers).ConnectionString);
    }
}
