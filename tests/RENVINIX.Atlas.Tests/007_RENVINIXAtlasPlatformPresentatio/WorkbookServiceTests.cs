/*
 * Tests the workbook service end to end through signals: new, save, save as, load, the save prompt
 * before replacing a workbook or shutting down, backups, page export and import, autosave, and
 * File>Open. NewService builds a service over this test's own environment folder and a
 * TestSignalBus that runs handlers at once. Tests set the dialog fake's answers before sending a
 * signal, so each assert after a Send sees the finished result. The timer factory records the
 * autosave interval and hands out one fake timer, whose Elapsed the autosave test raises directly.
 */
namespace RENVINIX.Atlas.Tests.PlatformPresentation;

using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Configuration;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Diagnostics;
using RENVINIX.Atlas.Api.Model;
using RENVINIX.Atlas.Api.Presentation.Dialogs;
using RENVINIX.Atlas.Api.Presentation.Workbooks;
using RENVINIX.Atlas.Api.Signals;
using RENVINIX.Atlas.Api.Timers;
using RENVINIX.Atlas.Platform;
using RENVINIX.Atlas.Platform.Interfaces;
using RENVINIX.Atlas.Platform.Presentation.Wpf;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Workbooks;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Workbooks.Import;
using RENVINIX.Atlas.Platform.Presentation.Wpf.WorkBooks;
using RENVINIX.Atlas.Platform.FileSystem;
using RENVINIX.Atlas.Platform.Properties;
using RENVINIX.Atlas.Platform.Services;
using RENVINIX.Atlas.Tests.Api;
using RENVINIX.Atlas.Tests.Platform.Data;

/// <summary>
/// The workbook service with the program's own services and fakes for the dialogs and the dock
/// site's layouts. Its dispatcher scheduler provider can't be had here (it gets null): the interface
/// names WPF's DispatcherSynchronizationContext, so neither the WPF one nor a fake loads. The paths
/// that schedule on it (the end of File>Open in LoadAsync, the temporary workbook offer on
/// MainWindowVisible) are left to the program; the tests load through LoadSynchronously and
/// LoadTempWorkbook, the same deserialisation.
/// </summary>
public class WorkbookServiceTests
{
    /// <summary>
    /// xUnit creates a new instance for each test, so each test gets its own temporary folder. The
    /// workbook, backup and temporary paths used below come from it.
    /// </summary>
    private readonly AtlasEnvironmentInfoProvider environment = new(Directory.CreateTempSubdirectory("atlas-workbooks-").FullName);
    private readonly TestSignalBus signals = new();
    /// <summary>
    /// Tests replace its answers between signals, and the service keeps the same fake object, so
    /// the newest answer applies to the next dialog.
    /// </summary>
    private readonly Fake<IDialogProvider> dialogs = Fake<IDialogProvider>.Create();
    private readonly Fake<ITimer> timer = Fake<ITimer>.Create();
    /// <summary>
    /// Set from the first argument of ITimerFactory.Create when the service makes its autosave
    /// timer.
    /// </summary>
    private long autosaveInterval;

    private WorkbookService NewService()
    {
        var files = ProgramServices.Resolve<IFileSystemProvider>();
        var logger = ProgramServices.Resolve<ILogger>();
        var layouts = Fake<ISerialisedLayoutProvider>.Create().Object;
        var cleanup = new WorkbookCleanupService(logger, layouts);
        // The serializers as the presentation plugin registers them (pages' by their type).
        var serializers = new Factory<ISerializer<Workbook>>();
        // Serializers are chosen by file extension. The workbook and temporary workbook extensions
        // share the default serializer, and the XML extension gets the XML one.
        serializers.Register(PlatformResources.WorkbookExtension, () => new DefaultWorkbookSerializer(logger, cleanup, files));
        serializers.Register(PlatformResources.WorkbookExtensionTemporary, () => new DefaultWorkbookSerializer(logger, cleanup, files));
        serializers.Register(PlatformResources.WorkbookXMLExtension, () => new XmlWorkbookSerializer(logger, files));
        var json = ProgramServices.Resolve<IJsonFormatAdapter>();
        var fileSerializer = new FileSerializer(logger, new Factory<IFormatAdapter>(), files);
        // Pages are written with the workbook element adapter, registered under Page's
        // assembly-qualified type name. Any other type falls back to the JSON adapter.
        fileSerializer.Register(typeof(Page).AssemblyQualifiedName, () => new DefaultWorkBookElementFormatAdapter(logger, json));
        fileSerializer.RegisterDefaultFormatAdapter(() => json);
        var configuration = ProgramServices.Resolve<IConfigurationService>();
        // Every ITimerFactory.Create call records its interval and returns the one fake timer.
        return new WorkbookService(files, this.signals, logger, ProgramServices.Resolve<IAtlasMetrics>(),
            Fake<ITimerFactory>.Create().Answer(nameof(ITimerFactory.Create), a => { this.autosaveInterval = (long)a[0]; return this.timer.Object; }).Object,
            configuration, this.environment, this.dialogs.Object, null, ProgramServices.Resolve<IModelController>(),
            new XmlSerializerAdapter(logger), new WorkbookImportFactory(logger, this.signals),
            ProgramServices.Resolve<ISystemEnvironmentInfoProvider>(), ProgramServices.Resolve<IClipboardService>(),
            serializers, fileSerializer, layouts,
            new WorkbookBackupService(this.environment, configuration, files, logger, this.signals));
    }

    private static Workbook NewWorkbook()
    {
        var workbook = new Workbook { Title = "Race" };
        var page = new Page { Title = "Lap analysis", Index = 2 };
        page.Initialize(workbook.Identity);
        var display = new Display { DisplayType = "Waveform", Name = "Speed" };
        display.Initialize(page.Identity);
        display.SetValue("LineWidth", 3);
        page.Displays.Add(display);
        workbook.Pages.Add(page);
        return workbook;
    }

    private string WorkbookPath(string name)
    {
        // Creates the workbooks folder, so a path the save dialog returns points into a directory
        // that exists.
        Directory.CreateDirectory(this.environment.WorkbooksFolderPath);
        return Path.Combine(this.environment.WorkbooksFolderPath, name + PlatformResources.WorkbookExtension);
    }

    /// <summary>
    /// Identities are compared as well as titles, so a load that made new identities would fail
    /// here.
    /// </summary>
    private static void AssertSamePagesAndDisplays(Workbook expected, Workbook actual)
    {
        var page = Assert.Single(actual.Pages);
        Assert.Equal(("Lap analysis", 2, expected.Pages[0].Identity), (page.Title, page.Index, page.Identity));
        var display = Assert.Single(page.Displays);
        Assert.Equal(("Waveform", "Speed", expected.Pages[0].Displays[0].Identity), (display.DisplayType, display.Name, display.Identity));
        Assert.Equal(3, display.GetValue("LineWidth", 0));
    }

    [Fact]
    public void AWorkbookSavedAsFromTheFileMenuLoadsAgainWithItsPagesAndDisplays()
    {
        using var service = NewService();
        var workbook = NewWorkbook();
        // Given a workbook, CreateNewWorkbook makes that same instance current.
        this.signals.Send(new CreateNewWorkbook(new CreateNewWorkbookDetails(workbook)));
        Assert.Same(workbook, service.CurrentWorkbook);

        var filePath = this.WorkbookPath("Race");
        this.dialogs.Answer(nameof(IDialogProvider.ShowSaveFileDialog), filePath);
        var saved = new List<Workbook>();
        this.signals.Subscribe<WorkbookSaved>(s => saved.Add(s.Data));
        this.signals.Send(new SaveWorkbookAs());
        // SaveWorkbookAs took the dialog's path and sent WorkbookSaved once, for the current
        // workbook.
        Assert.Equal(new[] { workbook }, saved);

        // skipPromptToSave is set, so replacing the saved workbook needs no message box answer.
        this.signals.Send(new CreateNewWorkbook(new CreateNewWorkbookDetails(null, skipPromptToSave: true)));
        Assert.NotSame(workbook, service.CurrentWorkbook);
        // LoadSynchronously reports success and makes the file's workbook current.
        Assert.True(service.LoadSynchronously(filePath));

        var loaded = service.CurrentWorkbook;
        // FilePath is the chosen path and Filename is the name without its extension, Race.
        Assert.Equal((filePath, "Race"), (loaded.FilePath, loaded.Filename));
        AssertSamePagesAndDisplays(workbook, loaded);
        // File>Save of the changed workbook writes to its own file without asking again.
        this.dialogs.Answer(nameof(IDialogProvider.ShowSaveFileDialog), _ => throw new InvalidOperationException("asked for a path"));
        // Dirty is added to the existing state flags before the save request. The dialog answer
        // now throws, so asking for a path would fail the test.
        loaded.State |= WorkbookState.Dirty;
        this.signals.Send(new WantToSaveWorkbook());
        Assert.Same(loaded, saved.Last());
        Assert.Equal(filePath, loaded.FilePath);
        // The workbook to open again at start.
        ProgramServices.Resolve<IConfigurationService>().TryGetStringValue(PlatformResources.ConfigurationGeneral, PlatformResources.ConfigurationWorkbook, PlatformResources.SettingLastOpenedWorkbook, out var last);
        // The setting stores the full file path, not only the name.
        Assert.Equal(filePath, last);
    }

    [Fact]
    public void FileSaveOfAWorkbookNeverSavedAsksWhereAndSavesNothingWhenCancelled()
    {
        using var service = NewService();
        var workbook = NewWorkbook();
        this.signals.Send(new CreateNewWorkbook(new CreateNewWorkbookDetails(workbook)));
        var saved = new List<Workbook>();
        this.signals.Subscribe<WorkbookSaved>(s => saved.Add(s.Data));

        // No save dialog answer has been set yet, and this first request saves nothing.
        this.signals.Send(new WantToSaveWorkbook());
        Assert.Empty(saved);

        var filePath = this.WorkbookPath("Practice");
        this.dialogs.Answer(nameof(IDialogProvider.ShowSaveFileDialog), filePath);
        this.signals.Send(new WantToSaveWorkbook());

        Assert.Equal(new[] { workbook }, saved);
        // Saving sets FilePath and Filename on the workbook itself, taking Practice from the
        // chosen path.
        Assert.Equal((filePath, "Practice"), (workbook.FilePath, workbook.Filename));
        Assert.True(File.Exists(filePath));
    }

    [Fact]
    public void ANewWorkbookReplacesAChangedOneOnlyWhenTheSavePromptIsNotCancelled()
    {
        using var service = NewService();
        // A null workbook asks the service to create a new one.
        this.signals.Send(new CreateNewWorkbook(new CreateNewWorkbookDetails(null)));
        var changed = service.CurrentWorkbook;
        // WorkbookDirty marks the current workbook as changed, so replacing it asks Yes, No or
        // Cancel.
        this.signals.Send(new WorkbookDirty());
        var closed = 0;
        this.signals.Subscribe<WorkbookClosed>(_ => closed++);

        this.dialogs.Answer(nameof(IDialogProvider.ShowYesNoCancelMessageBox), DialogResult.Cancel);
        // Cancel keeps the changed workbook and closes nothing.
        this.signals.Send(new CreateNewWorkbook(new CreateNewWorkbookDetails(null)));
        Assert.Same(changed, service.CurrentWorkbook);
        Assert.Equal(0, closed);

        this.dialogs.Answer(nameof(IDialogProvider.ShowYesNoCancelMessageBox), DialogResult.No);
        // No discards the changes: the old workbook is closed once with its Dirty flag cleared,
        // and the new one's state is exactly New.
        this.signals.Send(new CreateNewWorkbook(new CreateNewWorkbookDetails(null)));
        Assert.NotSame(changed, service.CurrentWorkbook);
        Assert.Equal(1, closed);
        Assert.False(changed.State.HasFlag(WorkbookState.Dirty));
        Assert.Equal(WorkbookState.New, service.CurrentWorkbook.State);
    }

    [Fact]
    public void AShutdownRequestGoesAheadOnceAChangedWorkbookIsSaved()
    {
        using var service = NewService();
        this.signals.Send(new CreateNewWorkbook(new CreateNewWorkbookDetails(null)));
        this.signals.Send(new WorkbookDirty());
        var shutdowns = 0;
        this.signals.Subscribe<SystemShutdown>(_ => shutdowns++);

        // Yes chooses to save, but the save dialog has no path answered yet.
        this.dialogs.Answer(nameof(IDialogProvider.ShowYesNoCancelMessageBox), DialogResult.Yes);
        this.signals.Send(new SystemShutdownRequested());
        // Saving was cancelled in its dialog.
        Assert.Equal(0, shutdowns);

        var filePath = this.WorkbookPath("Shutdown");
        this.dialogs.Answer(nameof(IDialogProvider.ShowSaveFileDialog), filePath);
        // With a path answered, the second request saves the workbook there and sends
        // SystemShutdown once.
        this.signals.Send(new SystemShutdownRequested());

        Assert.Equal(1, shutdowns);
        Assert.True(File.Exists(filePath));
    }

    [Fact]
    public void SavingOverAWorkbookKeepsABackupOfTheFormerFile()
    {
        using var service = NewService();
        this.signals.Send(new CreateNewWorkbook(new CreateNewWorkbookDetails(NewWorkbook())));
        this.dialogs.Answer(nameof(IDialogProvider.ShowSaveFileDialog), this.WorkbookPath("Qualifying"));
        this.signals.Send(new WantToSaveWorkbook());
        // The first save wrote a new file, so there was no earlier file to back up.
        Assert.False(service.TryGetCurrentWorkbookBackupLocation(out _));

        // Saving again over the same path makes a backup. One copy named like the workbook lies
        // somewhere below the backup location.
        this.signals.Send(new WantToSaveWorkbook());

        Assert.True(service.TryGetCurrentWorkbookBackupLocation(out var location));
        Assert.Single(Directory.GetFiles(location, "Qualifying" + PlatformResources.WorkbookExtension, SearchOption.AllDirectories));
    }

    [Fact]
    public void AnExportedPageImportsAgainWithItsDisplays()
    {
        using var service = NewService();
        var page = NewWorkbook().Pages[0];
        var filePath = this.WorkbookPath("Lap analysis page");

        // ExportPage writes the page alone to the given path, and ImportPage reads it back as a
        // page with its displays.
        this.signals.Send(new ExportPage(new ExportPageData(filePath, page)));
        var imported = service.ImportPage(filePath);

        var display = Assert.Single(imported.Displays);
        Assert.Equal(("Lap analysis", "Waveform", "Speed"), (imported.Title, display.DisplayType, display.Name));
        Assert.Equal(3, display.GetValue("LineWidth", 0));
        // A path with no file gives null rather than an exception.
        Assert.Null(service.ImportPage(Path.Combine(this.environment.WorkbooksFolderPath, "none.page")));
    }

    [Fact]
    public void TheAutosaveKeepsADirtyWorkbookInATemporaryFileThatTheNextStartFinds()
    {
        // The interval is the one the Options page sets.
        var configuration = ProgramServices.Resolve<IConfigurationService>();
        // Interval 1 is written before the service is built, so it is the value read at
        // construction.
        configuration.WriteValue(PlatformResources.ConfigurationGeneral, PlatformResources.ConfigurationWorkbook, PlatformResources.ConfigurationAutosaveInterval, 1, true);
        Workbook workbook;
        using (var service = NewService())
        {
            configuration.WriteValue(PlatformResources.ConfigurationGeneral, PlatformResources.ConfigurationWorkbook, PlatformResources.ConfigurationAutosaveInterval, 5);
            // The timer got 1 minute as 60_000_000_000 ns. Writing 5 after construction did not
            // change it.
            Assert.Equal(60_000_000_000L, this.autosaveInterval);
            // At start the service looks for a temporary workbook (making the folder) and finds none.
            Assert.Null(service.LoadTempWorkbook());
            this.signals.Send(new CreateNewWorkbook(new CreateNewWorkbookDetails(null)));
            workbook = service.CurrentWorkbook;
            // Pages are added without a WorkbookDirty signal, so the workbook is still clean for
            // the next tick.
            workbook.Pages.AddRange(NewWorkbook().Pages);
            this.timer.Raise(nameof(ITimer.Elapsed), this.timer.Object, new TimerEventArgs(null, 0));
            // A tick on a clean workbook writes no temporary file.
            Assert.Empty(Directory.GetFiles(this.environment.LocalAppDataTempPath));

            this.signals.Send(new WorkbookDirty());
            // After WorkbookDirty, this tick writes the workbook to the temporary folder.
            this.timer.Raise(nameof(ITimer.Elapsed), this.timer.Object, new TimerEventArgs(null, 0));
            // The autosave leaves the workbook's own path and name alone.
            Assert.Equal(string.Empty, workbook.FilePath);
        }

        // A second service over the same environment finds the temporary file the first one left.
        using var next = NewService();
        var recovered = next.LoadTempWorkbook();

        Assert.Equal(workbook.Filename, recovered.Filename);
        // The recovered workbook is flagged Modified and keeps its pages' and displays' identities
        // and values.
        Assert.True(recovered.State.HasFlag(WorkbookState.Modified));
        AssertSamePagesAndDisplays(workbook, recovered);
    }

    [Fact]
    public void FileOpenLoadsNothingWhenTheChoiceIsCancelledOrABackup()
    {
        using var service = NewService();
        this.signals.Send(new CreateNewWorkbook(new CreateNewWorkbookDetails(null)));
        var current = service.CurrentWorkbook;
        var results = new List<Workbook>();
        var errors = new List<object>();
        this.dialogs.Answer(nameof(IDialogProvider.ShowErrorMessageBox), a => { errors.Add(a[0]); return null; });

        // No open dialog answer is set for this request, and its callback receives null.
        this.signals.Send(new OpenWorkbook(new OpenWorkbookDetails(null, results.Add)));
        // A file inside the backups folder is refused: one error box is shown and the callback
        // again receives null.
        this.dialogs.Answer(nameof(IDialogProvider.ShowOpenFileDialog), Path.Combine(this.environment.WorkbooksBackupFolderPath, "Race", "2026-01-01 000000", "Race" + PlatformResources.WorkbookExtension));
        this.signals.Send(new OpenWorkbook(new OpenWorkbookDetails(null, results.Add)));

        Assert.Equal(new Workbook[] { null, null }, results);
        Assert.Single(errors);
        // Neither attempt replaced the current workbook.
        Assert.Same(current, service.CurrentWorkbook);
    }
}
