/*
 * Checks recorders end to end through the shared program container: where a recording is loaded
 * for each mapping mode, which mapping's recording is promoted, that a closed recording is
 * exported, that an unknown recorder type is refused and that a workbook's recorders are restored.
 * The recording tests load a written file into a new compare set. RecordIntoSetOf then maps a
 * test-plugin recorder to that set, listens for SessionLoaded signals carrying those mappings,
 * starts recording and returns one loaded composite session per mapping. Only the mapping manager
 * test builds its own manager and signal bus.
 */
namespace RENVINIX.Atlas.Tests.Platform.Data;

using System.Collections.Concurrent;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Core.Sessions;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Data.Workflows;
using RENVINIX.Atlas.Api.Model;
using RENVINIX.Atlas.Api.Recorders;
using RENVINIX.Atlas.Api.Signals;

public class RecorderTests
{
    [Theory]
    [InlineData(RecorderMode.Create)]
    [InlineData(RecorderMode.Append)]
    [InlineData(RecorderMode.Replace)]
    public async Task ARecordingIsLoadedIntoItsMappedSetByTheMappingsMode(RecorderMode mode)
    {
        var existing = await ProgramServices.LoadFileAsync(SessionFiles.Write(SessionFiles.NewFolder()).File);
        var file = existing.SessionControllers.Single().Key;
        // The mapping names the loaded composite session, and the mode decides whether the
        // recording gets a composite of its own, joins that one or replaces its sessions.
        var mapping = new RecorderMappingModel { Mode = mode, CompositeSessionIdentifier = (Guid)existing.InstanceIdentifier };

        var (recorder, set, loaded) = RecordIntoSetOf(existing, mapping);
        var live = loaded.Single();

        try
        {
            // These are the session keys of each composite session in the set, in order; for
            // Create this is [[file], [recording]].
            var keys = set.CompositeSessions.Select(c => c.SessionControllers.Select(s => s.Key).ToArray()).ToArray();
            switch (mode)
            {
                case RecorderMode.Create:
                    Assert.Equal(new[] { new[] { file }, new[] { recorder.SessionKey } }, keys);
                    break;
                case RecorderMode.Append:
                    // Append reports the existing composite session itself as the one the
                    // recording loaded into.
                    Assert.Same(existing, live);
                    Assert.Equal(new[] { new[] { file, recorder.SessionKey } }, keys);
                    break;
                // Only Replace reaches here: the set ends with one composite session holding just
                // the recording.
                default:
                    Assert.Equal(new[] { new[] { recorder.SessionKey } }, keys);
                    // The mapping follows the composite session that now holds the recording.
                    Assert.Equal(live.InstanceIdentifier, ProgramServices.Resolve<IRecordersMappingManager>().GetMappings(recorder.InstanceIdentifier).Single().CompositeSessionId);
                    break;
            }
        }
        finally
        {
            // The recorder is stopped in finally, so a failed assertion does not leave it
            // recording in the shared program.
            recorder.StopRecording();
        }
    }

    [Fact]
    public async Task TheFirstOfARecordersMappingsInASetPromotesItsRecording()
    {
        var existing = await ProgramServices.LoadFileAsync(SessionFiles.Write(SessionFiles.NewFolder()).File);

        // Both mappings create and ask for promotion, with Index 1 listed first. Because live
        // follows the mappings' order, live[1] is the session loaded for the Index 0 mapping, and
        // the test expects that one to end up primary.
        var (recorder, set, live) = RecordIntoSetOf(existing,
            new RecorderMappingModel { Mode = RecorderMode.Create, PromoteToPrimary = true, Index = 1 },
            new RecorderMappingModel { Mode = RecorderMode.Create, PromoteToPrimary = true, Index = 0 });

        recorder.StopRecording();
        Assert.Same(live[1], set.PrimaryCompositeSession);
    }

    [Fact]
    public void ANewWorkbooksProcessingDropsTheLastWorkbooksRecorderMappings()
    {
        // A private signal bus and manager keep the processing signal away from the shared
        // program's mappings.
        var signals = new RENVINIX.Atlas.Tests.Api.TestSignalBus();
        var mappings = new RENVINIX.Atlas.Platform.Recorders.RecordersMappingManager(signals);
        mappings.AddMapping(new CompositeSessionContainerIdentifier(Guid.NewGuid()), new RecorderMappingModel { RecorderId = Guid.NewGuid() });

        // Sending WorkbookModelProcessing on that bus is enough to empty the manager.
        signals.Send(new WorkbookModelProcessing());

        Assert.Empty(mappings.GetMappings());
    }

    /// <summary>
    /// Maps a new recorder of the test plugin to the set of the composite session, starts it and
    /// waits for its live session to load for each mapping (in the mappings' order).
    /// </summary>
    private static (TestRecorder Recorder, ICompositeSessionContainerController Set, ICompositeSessionController[] Live) RecordIntoSetOf(ICompositeSessionController existing, params RecorderMappingModel[] mappings)
    {
        var set = ProgramServices.Resolve<ISessionService>().CompositeSessionContainerControllers.Single(c => c.CompositeSessions.Contains(existing));
        var recorder = TestRecorderPlugin.CreateRecorder();
        recorder.DbEngine = "SQLite";
        // Each call records into a new SQLite database in a folder of its own.
        recorder.DataSource = Path.Combine(SessionFiles.NewFolder(), "live.ssndb");
        foreach (var mapping in mappings)
        {
            // Every mapping is bound to the new recorder before it is added to the set.
            mapping.RecorderId = recorder.InstanceIdentifier;
            ProgramServices.Resolve<IRecordersMappingManager>().AddMapping(set.InstanceIdentifier, mapping);
        }

        // The test thread waits here, with a timeout, for the loads that the signal handler adds.
        var loaded = new BlockingCollection<ISessionLoadResult>();
        // The subscription is made before recording starts, so no load is missed. The filter keeps
        // only loads whose request carries one of these mappings, and ?. passes over loads that
        // have no mapping info.
        using var subscription = ProgramServices.Resolve<ISignalBus>().Subscribe<SessionLoaded>(s => loaded.Add(s.Data), s => mappings.Any(m => s.Data.Request.RecorderMappingInfo?.InstanceIdentifier == m.InstanceIdentifier));

        recorder.StartRecording();

        var results = new List<ISessionLoadResult>();
        while (results.Count < mappings.Length)
        {
            // The test allows up to 20 s for each expected load; a timeout or an unsuccessful load
            // fails it.
            Assert.True(loaded.TryTake(out var result, TimeSpan.FromSeconds(20)), "the recording was not loaded");
            Assert.Equal(SessionLoadState.Successful, result.SessionLoadState);
            results.Add(result);
        }

        // Results are matched back by mapping identifier, so the array follows the mappings'
        // order, not the order in which the loads arrived.
        return (recorder, set, mappings.Select(m => results.Single(r => r.Request.RecorderMappingInfo.InstanceIdentifier == m.InstanceIdentifier).CompositeSessionController).ToArray());
    }

    [Theory]
    [InlineData(null)]
    [InlineData("")]
    public void AClosedRecordingIsExportedBesideItsDataSource(string exportFolder)
    {
        var folder = SessionFiles.NewFolder();
        var recorder = TestRecorderPlugin.CreateRecorder();
        // With a null or empty export folder, the export goes to an Exports folder beside the data
        // source.
        recorder.ExportFolder = exportFolder;
        recorder.DbEngine = "SQLite";
        recorder.DataSource = Path.Combine(folder, "live.ssndb");
        recorder.AutoExportSessionsEnabled = true;
        var completed = new BlockingCollection<string>();
        // Only status messages that start with Completed exporting are collected, and the test
        // expects the session key in that text.
        using var subscription = ProgramServices.Resolve<ISignalBus>().Subscribe<StatusMessage>(m => completed.Add(m.Data.Text), m => m.Data.Text.StartsWith("Completed exporting"));

        recorder.StartRecording();
        // The session key is taken while the session is recording, before the stop that the export
        // follows.
        var key = recorder.SessionKey;
        recorder.StopRecording();

        Assert.True(completed.TryTake(out var message, TimeSpan.FromSeconds(20)), "no export");
        Assert.Contains(key.ToString(), message);
        var file = Assert.Single(Directory.GetFiles(Path.Combine(folder, "Exports"), "*.ssn2"));
        var summary = Assert.Single(ProgramServices.Resolve<IFileSessionService>().LoadSessionSummariesForFiles(new[] { file }, null, null, CancellationToken.None, ProgramServices.Resolve<IProgressSessionProcessingStatusUpdateFactory>().Create()));
        Assert.Equal((key, "Live 1"), (summary.Key, summary.Identifier));
    }

    [Fact]
    public void ARecorderOfAnUnregisteredTypeIsRefusedWithAnErrorMessage()
    {
        var errors = new List<string>();
        // Only error-state status messages are collected, so exactly one of them must name the
        // unknown type.
        using var subscription = ProgramServices.Resolve<ISignalBus>().Subscribe<StatusMessage>(m => errors.Add(m.Data.Text), m => m.Data.State == RENVINIX.Atlas.Api.Status.StatusMessageState.Error);
        var unknown = Guid.NewGuid();

        Assert.Null(ProgramServices.Resolve<IRecordersService>().CreateRecorder(unknown));
        Assert.Contains(unknown.ToString(), Assert.Single(errors));
    }

    [Fact]
    public void AWorkbooksRecordersAreRestoredOnceWithTheirSettings()
    {
        var id = Guid.NewGuid();
        var legacy = Path.Combine(SessionFiles.NewFolder(), "car1.ssn2");
        var settings = new WorkbookSettings { Id = id.ToString() };
        // These are the settings a workbook stores for a recorder: its type, name, database
        // engine, a data source with the old .ssn2 extension and auto export.
        settings.Values["Type"] = TestRecorderPlugin.RecorderTypeId.ToString();
        settings.Values["Name"] = "Car 1";
        settings.Values["DbEngine"] = "SQLite";
        settings.Values["DataSource"] = legacy;
        settings.Values["AutoExportSessionsEnabled"] = "true";
        var workbook = new Workbook();
        workbook.Sections["Recorders"] = new WorkbookSection { Name = "Recorders", Settings = new List<WorkbookSettings> { settings } };
        var bus = ProgramServices.Resolve<ISignalBus>();
        var added = new List<IRecorder>();
        using var subscription = bus.Subscribe<AddRecorderToWorkbook>(s => added.Add(s.Data));

        // The same workbook is loaded twice. Each load announces a recorder, but both
        // announcements must carry the same instance, so the recorder is built only once.
        bus.Send(new WorkbookLoaded(workbook));
        bus.Send(new WorkbookLoaded(workbook));

        Assert.Equal(2, added.Count);
        var recorder = Assert.IsType<TestRecorder>(added[0]);
        Assert.Same(recorder, added[1]);
        Assert.Equal((id, "Car 1", true), (recorder.InstanceIdentifier, recorder.Name, recorder.AutoExportSessionsEnabled));
        // A data source with the old .ssn2 extension is renamed to .ssndb.
        Assert.Equal(Path.ChangeExtension(legacy, ".ssndb"), recorder.DataSource);
        // The restored recorder is kept at workbook persistence level and is listed by its type's
        // controller.
        Assert.True(recorder.HasPersistenceLevel(PersistenceLevel.Workbook));
        Assert.Contains(recorder, ProgramServices.Resolve<IRecordersService>().RecorderTypeControllers.Single(c => c.Id == TestRecorderPlugin.RecorderTypeId).Recorders);
    }
}
