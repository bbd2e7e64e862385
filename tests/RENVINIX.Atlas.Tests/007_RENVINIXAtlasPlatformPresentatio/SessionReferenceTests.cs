namespace RENVINIX.Atlas.Tests.PlatformPresentation;

using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Presentation;
using RENVINIX.Atlas.Api.Presentation.Dialogs;
using RENVINIX.Atlas.Api.Presentation.Input;
using RENVINIX.Atlas.Api.Presentation.Menu;
using RENVINIX.Atlas.Api.Presentation.Workbooks;
using RENVINIX.Atlas.Api.Signals;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Initialisers;
using RENVINIX.Atlas.Tests.Api;
using RENVINIX.Atlas.Tests.Platform.Data;

/// <summary>
/// File > Load Selected Session Reference: the default menu's handler of the signal, with the
/// program's session services and fakes for the dialogs.
/// </summary>
public class SessionReferenceTests
{
    [Fact]
    public async Task AnEnteredSessionReferenceLoadsItsFileIntoThePickedSet()
    {
        // The parser lower-cases the location, so the file's path is lower case.
        var file = SessionFiles.Write(SessionFiles.NewFolder(), "ref run").File;
        var signals = new TestSignalBus();
        var dialogs = Fake<IDialogProvider>.Create().Answer(nameof(IDialogProvider.ShowInputLabelDialog), $"{file}, 00:00:03.000, 1, 1");
        _ = new DefaultMenuInitialiser(Fake<IMenuRegistry>.Create().Object, signals, Fake<IWorkbookService>.Create().Object, null,
            Fake<IKeyHandlingServiceFactory>.Create().Object, ProgramServices.Resolve<ISessionService>(), ProgramServices.Resolve<ISessionReferenceService>(), dialogs.Object);

        var composite = await ProgramServices.LoadFileAsync(file, (set, _) =>
        {
            dialogs.Answer(nameof(IDialogProvider.ShowSetSelectionDialog), set.DisplayName);
            signals.Send(new SessionReferenceLoad());
            return true;
        });

        Assert.Equal(SessionFiles.ConnectionString(file), Assert.Single(composite.SessionControllers).ConnectionString);
    }
}
