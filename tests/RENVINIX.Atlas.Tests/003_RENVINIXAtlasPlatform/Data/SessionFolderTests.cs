/*
 * Tests session file listing in two ways. A file session manager built here over its own adapter
 * lists the .ssn files in a folder and its subfolders. The program's file session service lists an
 * .ssn2 file once. The adapter is also asked to load a file that does not exist.
 */
namespace RENVINIX.Atlas.Tests.Platform.Data;

using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Exceptions;
using RENVINIX.Atlas.Api.Search;
using RENVINIX.Atlas.Platform.Data.Adapters;
using RENVINIX.Atlas.Platform.Data.Sessions;
using RENVINIX.Atlas.Tests.Api;

public class SessionFolderTests
{
    private readonly FileSessionManagerAdapter adapter = new(null, Fake<ILogger>.Create().Object);
    private readonly FileSessionManager files;

    public SessionFolderTests()
    {
        // The adapter must be initialised before the manager is built over it.
        this.adapter.InitialiseFileSessionManager();
        this.files = new FileSessionManager(this.adapter);
    }

    [Fact]
    public void SessionFilesInAFolderAreSummarisedAndFilteredByKeyword()
    {
        // The file session manager lists .ssn files; .ssn2 files are left to the program's SQLite file processor.
        var folder = SessionFiles.NewFolder();
        var run = SessionFiles.Write(folder, "Run 1", Path.Combine(folder, "Run_1.ssn"));
        SessionFiles.Write(folder, "Warmup", Path.Combine(folder, "Warmup.ssn"));
        var day2 = Directory.CreateDirectory(Path.Combine(folder, "day2")).FullName;
        var nested = SessionFiles.Write(day2, "Run 2", Path.Combine(day2, "Run_2.ssn"));

        // The search is not recursive and uses the keyword Run: Run 1 matches, Warmup does not,
        // and Run 2 in day2 is not searched.
        var top = this.files.LoadSessionSummariesForPath(folder, false, new Expression { Keywords = "Run" }, null, CancellationToken.None, new ProgressSessionProcessingStatusUpdateFactory().Create());
        Assert.Equal(new[] { run.Key }, top.Select(s => s.Key));
        // The search is recursive and sorted by identifier, so Run 2 from the subfolder sits
        // between Run 1 and Warmup.
        var all = this.files.LoadSessionSummariesForPath(folder, true, new Expression { SortField = "Identifier" }, null, CancellationToken.None, new ProgressSessionProcessingStatusUpdateFactory().Create());
        Assert.Equal(new[] { "Run 1", "Run 2", "Warmup" }, all.Select(s => s.Identifier));
        // A single file is summarised with no progress reporter.
        Assert.Equal(new[] { nested.Key }, this.files.LoadSessionSummariesForFiles(new[] { nested.File }, null, null, CancellationToken.None, null).Select(s => s.Key));
        Assert.True(this.files.IsSessionFile(run.File));
    }

    [Fact]
    public void AFolderOrFileListHoldingOneSsn2FileListsItOnce()
    {
        var folder = SessionFiles.NewFolder();
        var (file, key) = SessionFiles.Write(folder);
        var service = ProgramServices.Resolve<IFileSessionService>();
        var progress = ProgramServices.Resolve<IProgressSessionProcessingStatusUpdateFactory>();

        Assert.Equal(key, Assert.Single(service.LoadSessionSummariesForFolder(folder, false, Expression.Empty, null, CancellationToken.None, progress.Create())).Key);
        // The file list goes through GetSessionFiles first and must still give one summary.
        Assert.Equal(key, Assert.Single(service.LoadSessionSummariesForFiles(service.GetSessionFiles(new[] { file }), Expression.Empty, null, CancellationToken.None, progress.Create())).Key);
    }

    [Fact]
    public void LoadingAFileThatIsNotThereEndsInALoadSessionException()
    {
        var missing = Path.Combine(SessionFiles.NewFolder(), "gone.ssn2");
        Assert.Throws<LoadSessionException>(() => this.adapter.Load(missing));
    }
}
