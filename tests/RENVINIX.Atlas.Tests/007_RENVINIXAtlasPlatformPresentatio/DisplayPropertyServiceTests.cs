/*
 * Tests how the display property service ranks a display's property. A value set on the display
 * itself is Local. Otherwise a value on the current workbook's display of the same type is Global.
 * Otherwise the level is None. The service reads the workbook through a faked workbook service,
 * and its change signals arrive at once through the TestSignalBus.
 */
namespace RENVINIX.Atlas.Tests.PlatformPresentation;

using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Presentation.Displays;
using RENVINIX.Atlas.Api.Presentation.Workbooks;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Displays;
using RENVINIX.Atlas.Tests.Api;
using Model = RENVINIX.Atlas.Api.Model;

public class DisplayPropertyServiceTests
{
    [Fact]
    public void ALocalValueWinsOverTheWorkbooksGlobalOneUntilCleared()
    {
        var workbook = new Model.Workbook();
        var global = new Model.Display { DisplayType = "Waveform" };
        // The workbook-level Waveform display holds the global LineWidth that Waveform displays
        // inherit.
        global.SetValue("LineWidth", 2);
        workbook.Displays.Add(global);
        var workbookService = Fake<IWorkbookService>.Create().Answer(nameof(IWorkbookService.CurrentWorkbook), workbook).Object;
        var signals = new TestSignalBus();
        var changed = new List<string>();
        signals.Subscribe<WorkbookDisplayPropertyChanged>(s => changed.Add(s.Data.DisplayType + "." + s.Data.PropertyName));
        var service = new DisplayPropertyService(Fake<ILogger>.Create().Object, signals, workbookService,
            Fake<IClipboardService>.Create().Object, Fake<ICloneService>.Create().Object);

        var display = new Model.Display { DisplayType = "Waveform" };
        Assert.Equal(PropertyLevel.Global, service.GetPropertyLevel(display, "LineWidth"));
        // A Bar display finds no global value, since only the Waveform type has one.
        Assert.Equal(PropertyLevel.None, service.GetPropertyLevel(new Model.Display { DisplayType = "Bar" }, "LineWidth"));

        display.SetValue("LineWidth", 3);
        Assert.Equal(PropertyLevel.Local, service.GetPropertyLevel(display, "LineWidth"));

        // Clearing the local value lets the global value show through again and sends one change,
        // named type dot property.
        service.ClearLocalValue(display, "LineWidth");
        Assert.Equal(PropertyLevel.Global, service.GetPropertyLevel(display, "LineWidth"));
        // Clearing a value that is not set sends no change.
        service.ClearLocalValue(display, "LineWidth");
        // Only the first clear sent a signal.
        Assert.Equal(new[] { "Waveform.LineWidth" }, changed);
    }
}
