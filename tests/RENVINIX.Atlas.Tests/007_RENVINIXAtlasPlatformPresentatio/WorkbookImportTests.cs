/*
 * Turns Atlas 9 workbook and display XML into the Atlas 10 XML form through the importer that
 * WorkbookImportFactory makes, then reads the result back with LINQ to XML. Each test builds a new
 * importer from a faked logger and a test signal bus, passes a small XML string and checks what
 * comes out: titles, identities, layout, display types, parameter sets and converted option
 * values.
 */
namespace RENVINIX.Atlas.Tests.PlatformPresentation;

using System.Xml.Linq;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Workbooks.Import;
using RENVINIX.Atlas.Tests.Api;

public class WorkbookImportTests
{
    /// <summary>
    /// One page with two displays of one parameter each; gLat carries the :FDL suffix that the
    /// import rewrites.
    /// </summary>
    private const string A9Workbook =
        "<Atlas9Workbook Title='Laps'>" +
        "<Page Title='Overview'>" +
        "<Display DisplayType='Waveform' Name='Speed'><Parameter Name='vCar' Identifier='vCar:Chassis' /></Display>" +
        "<Display DisplayType='Scatter' Name='Grip'><Parameter Name='gLat' Identifier='gLat:FDL' /></Display>" +
        "</Page>" +
        "</Atlas9Workbook>";

    [Fact]
    public void AnAtlas9WorkbookValidatesAndImportsAsAnAtlas10Workbook()
    {
        var import = new WorkbookImportFactory(Fake<ILogger>.Create().Object, new TestSignalBus()).Create();

        Assert.True(import.IsValidAtlas9Workbook(A9Workbook));
        // An empty Workbook root is refused.
        Assert.False(import.IsValidAtlas9Workbook("<Workbook />"));

        var workbook = XElement.Parse(import.ImportWorkbookXml(A9Workbook));

        Assert.Equal("Laps", workbook.Element("Title")!.Value);
        // The file name is the title plus .xml: "Laps" gives "Laps.xml".
        Assert.Equal("Laps.xml", workbook.Element("Filename")!.Value);
        var page = Assert.Single(workbook.Element("Pages")!.Elements("Page"));
        Assert.Equal("Overview", page.Element("Title")!.Value);
        // The page's new identity appears inside the workbook's layout string, which ties the
        // layout to that page.
        Assert.Contains(page.Element("Identity")!.Value, workbook.Element("SerializedLayout")!.Value);

        var displays = page.Element("Displays")!.Elements("Display").ToList();
        // Waveform keeps its name while Scatter becomes Scatterplot, in source order.
        Assert.Equal(new[] { "Waveform", "Scatterplot" }, displays.Select(d => d.Element("DisplayType")!.Value));
        // Both displays fill the page's two-pane layout.
        var layout = page.Element("SerializedLayout")!.Value;
        Assert.DoesNotContain("[DisplaySerializationIdPlaceHolder]", layout);
        Assert.All(displays, d => Assert.Contains(d.Element("Identity")!.Value, layout));
        // Each parameter gets a set of its own; a function parameter's ":FDL" becomes ":Functions".
        Assert.Equal("gLat:Functions", displays[1].Descendants("ParameterModel").Single().Element("Identifier")!.Value);
        // The first display's set takes the identifier of its one parameter.
        var set = Assert.Single(displays[0].Element("ParameterSets")!.Elements("ParameterSetModel"));
        Assert.Equal("vCar:Chassis", set.Element("Identifier")!.Value);
        Assert.Equal("vCar:Chassis", set.Descendants("ParameterModel").Single().Element("Identifier")!.Value);
    }

    [Fact]
    public void ADisplayOptionWithoutADefaultIsImportedWithItsValue()
    {
        var import = new WorkbookImportFactory(Fake<ILogger>.Create().Object, new TestSignalBus()).Create();

        var display = XElement.Parse(import.ImportDisplayXml(
            "<Display DisplayType='Event' Name='Events'><DisplayOption Name='SortColumn' Value='Time' /></Display>"));

        var property = display.Element("Properties")!.Elements("ModelProperty").Single(p => p.Element("PropertyName")!.Value == "SortColumn");
        // With no default to compare against, the raw "Time" becomes the property's typed value.
        Assert.Equal("Time", property.Element("CurrentValueByType")!.Value);
    }

    [Fact]
    public void ADisplayImportKeepsItsFilterLists()
    {
        var import = new WorkbookImportFactory(Fake<ILogger>.Create().Object, new TestSignalBus()).Create();

        var display = XElement.Parse(import.ImportDisplayXml(
            "<Display DisplayType='Event' Name='Events'><DisplayOption Name='EventFilters' Value='Multi'><Filter Name='Gearbox' /></DisplayOption></Display>"));

        var property = display.Element("Properties")!.Elements("ModelProperty").Single(p => p.Element("PropertyName")!.Value == "EventFilters");
        // The filter list lands in CurrentValue rather than CurrentValueByType, and the Gearbox
        // filter name is kept within it.
        Assert.Contains("Gearbox", property.Element("CurrentValue")!.Value);
    }

    [Theory]
    [InlineData("true", "3")]
    [InlineData("false", "0")]
    public void AParameterHighlightFlagGivesItsHighlightMode(string flag, string mode)
    {
        var import = new WorkbookImportFactory(Fake<ILogger>.Create().Object, new TestSignalBus()).Create();

        var display = XElement.Parse(import.ImportDisplayXml(
            "<Display DisplayType='Waveform' Name='Speed'>" +
            $"<Parameter Name='vCar' Identifier='vCar:Chassis'><ParameterOption Name='HighlightMode' Value='{flag}' /></Parameter>" +
            "</Display>"));

        var property = display.Descendants("ModelProperty").Single(p => p.Element("PropertyName")!.Value == "HighlightMode");
        // The boolean flag becomes a mode number: true gives 3 and false 0.
        Assert.Equal(mode, property.Element("CurrentValueByType")!.Value);
    }

    [Theory]
    [InlineData("left", "0")]
    [InlineData("top", "1")]
    [InlineData("right", "2")]
    [InlineData("bottom", "3")]
    public void AParameterLegendPositionGetsTheDisplaysNumberForThatSide(string side, string number)
    {
        var import = new WorkbookImportFactory(Fake<ILogger>.Create().Object, new TestSignalBus()).Create();

        var display = XElement.Parse(import.ImportDisplayXml(
            "<Display DisplayType='Waveform' Name='Speed'>" +
            $"<DisplayOption Name='LegendPosition' Value='{side}' />" +
            $"<Parameter Name='vCar' Identifier='vCar:Chassis'><ParameterOption Name='LegendPosition' Value='{side}' /></Parameter>" +
            "</Display>"));

        var positions = display.Descendants("ModelProperty").Where(p => p.Element("PropertyName")!.Value == "LegendPosition").ToList();
        // Both the display option and the parameter option become a LegendPosition property, and
        // each takes the same number: left 0, top 1, right 2, bottom 3.
        Assert.Equal(2, positions.Count);
        Assert.All(positions, p => Assert.Equal(number, p.Element("CurrentValueByType")!.Value));
    }
}
