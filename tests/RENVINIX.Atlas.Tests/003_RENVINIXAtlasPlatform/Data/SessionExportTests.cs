/*
 * Exports a session from a SQLite database into a folder, then checks that the file loads back
 * with the same key, identifier and laps.
 */
namespace RENVINIX.Atlas.Tests.Platform.Data;

using RENVINIX.Atlas.Api.Data.Sessions;

public class SessionExportTests
{
    [Fact]
    public async Task ASessionExportedFromADatabaseLoadsBackFromItsFile()
    {
        var folder = SessionFiles.NewFolder();
        var database = Path.Combine(folder, "store.ssndb");
        var (_, key) = SessionFiles.Write(folder, "Run 1", database);
        var target = Path.Combine(folder, "export");
        var progress = new List<int>();

        // Exports by key from the database's connection string into the export folder, reporting
        // progress to the list.
        ProgramServices.Resolve<ISessionExportService>().Export(key, "Run 1", false, SessionFiles.ConnectionString(database), target, progress.Add);

        Assert.Equal(100, progress.Last());
        var file = Assert.Single(Directory.GetFiles(target, "*.ssn2"));
        var summary = Assert.Single(ProgramServices.Resolve<IFileSessionService>().LoadSessionSummariesForFiles(new[] { file }, null, null, CancellationToken.None, ProgramServices.Resolve<IProgressSessionProcessingStatusUpdateFactory>().Create()));
        Assert.Equal((key, "Run 1"), (summary.Key, summary.Identifier));
        var composite = await ProgramServices.LoadFileAsync(file);
        // Both laps that SessionFiles writes survive the export.
        Assert.Equal(2, composite.SessionControllers.Single().Laps.Count);
    }
}
