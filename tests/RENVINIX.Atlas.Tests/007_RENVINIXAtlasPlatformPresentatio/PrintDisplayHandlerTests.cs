namespace RENVINIX.Atlas.Tests.PlatformPresentation;

using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Presentation.Dialogs;
using RENVINIX.Atlas.Api.Presentation.Displays;
using RENVINIX.Atlas.Api.Signals;
using RENVINIX.Atlas.Platform.Presentation.Wpf.CommandSignalHandlers;
using RENVINIX.Atlas.Tests.Api;
using Model = RENVINIX.Atlas.Api.Model;

/// <summary>
/// The display view models the handlers print for are WPF types, so only the paths before an owner
/// is registered run here; the rest is followed through the code.
/// </summary>
public class PrintDisplayHandlerTests
{
    /// <summary>
    /// A print handler subscribes as it is created: before an owner is registered each signal is
    /// only logged, and once disposed it no longer hears them.
    /// </summary>
    [Fact]
    public void AHandlerWithoutOwnerOnlyWarnsUntilDisposed()
    {
        var signals = new TestSignalBus();
        var warnings = new List<string>();
        var logger = Fake<ILogger>.Create().Answer(nameof(ILogger.Warning), args => { warnings.Add((string)args[0]); return null; }).Object;
        var dialogs = 0;
        var dialogProvider = Fake<IDialogProvider>.Create().Answer(nameof(IDialogProvider.ShowPrintDialog), _ => dialogs++).Object;
        var handler = new HandleSystemPrintDisplay(signals, Fake<IDisplayFactory>.Create().Object, dialogProvider, logger);
        var display = new Model.Display { Identity = "Display1", DisplayType = "Waveform" };

        signals.Send(new SystemPrintDialog(display));
        signals.Send(new PrintDisplay(display));
        handler.Dispose();
        signals.Send(new SystemPrintDialog(display));

        Assert.Equal(new[] { "HandleSystemPrintDisplay created, but not registered for an owner. This indicates something is missing." }, warnings);
        Assert.Equal(0, dialogs);
    }
}
