/*
 * Tests the workbook model. A workbook with one page and one display must come back from
 * XmlSerializer with its titles, index, identities, parent links and typed property values.
 * Cloning a page must give new identities and record where each display came from. NewWorkbook
 * builds the shared tree, giving each child its parent's identity through Initialize before adding
 * it.
 */
namespace RENVINIX.Atlas.Tests.Api;

using System.Xml.Serialization;
using RENVINIX.Atlas.Api.Core;
using RENVINIX.Atlas.Api.Model;

public class WorkbookModelTests
{
    private static Workbook NewWorkbook()
    {
        var workbook = new Workbook { Filename = "Race.awb", Title = "Race" };
        var page = new Page { Title = "Lap analysis", Index = 2 };
        // The parent's identity passed here is what the round trip later expects as the display's
        // ParentIdentity.
        page.Initialize(workbook.Identity);
        var display = new Display { DisplayType = "Chart", Name = "Speed" };
        display.Initialize(page.Identity);
        // An int and an AtlasColor are stored, to check that each value keeps its type through
        // XML.
        display.SetValue("LineWidth", 3);
        display.SetValue("Background", new AtlasColor(255, 10, 20, 30));
        page.Displays.Add(display);
        workbook.Pages.Add(page);
        return workbook;
    }

    [Fact]
    public void WorkbookSurvivesTheXmlSaveFormatWithPagesDisplaysAndProperties()
    {
        var workbook = NewWorkbook();
        var serializer = new XmlSerializer(typeof(Workbook));
        var text = new StringWriter();
        serializer.Serialize(text, workbook);

        var loaded = (Workbook)serializer.Deserialize(new StringReader(text.ToString()));
        // XmlSerializer does not call OnDeserialization itself, so the test calls it before
        // checking the loaded tree.
        loaded.OnDeserialization(null);

        var display = loaded.Pages.Single().Displays.Single();
        Assert.Equal(("Race.awb", "Lap analysis", 2), (loaded.Filename, loaded.Pages[0].Title, loaded.Pages[0].Index));
        Assert.Equal(workbook.Pages[0].Displays[0].Identity, display.Identity);
        Assert.Equal(loaded.Pages[0].Identity, display.ParentIdentity);
        // The second argument of GetValue is the fallback, so getting 0 would mean the value was
        // lost.
        Assert.Equal(3, display.GetValue("LineWidth", 0));
        Assert.Equal(new AtlasColor(255, 10, 20, 30), display.GetValue("Background", default(AtlasColor)));
        // The loaded workbook reports an empty FilePath, while Filename came through the XML.
        Assert.Equal(string.Empty, loaded.FilePath);
    }

    [Fact]
    public void ClonedPageGetsNewIdentitiesAndRemembersWhereEachDisplayCameFrom()
    {
        var page = NewWorkbook().Pages[0];
        var original = page.Displays[0];

        // The clone's parent identity is the string passed in, Workbook2.
        var clone = page.Clone("Workbook2");
        var clonedDisplay = clone.Displays.Single();

        Assert.NotEqual(page.Identity, clone.Identity);
        // New identities begin with the element's kind: Page for the page, and the display type,
        // Chart, for the display.
        Assert.StartsWith("Page", clone.Identity);
        Assert.Equal("Workbook2", clone.ParentIdentity);
        Assert.StartsWith("Chart", clonedDisplay.Identity);
        Assert.NotEqual(original.Identity, clonedDisplay.Identity);
        Assert.Equal(clone.Identity, clonedDisplay.ParentIdentity);
        // The clone holds the source display's identity under ClonedIdentityPropertyName. The
        // source display gets no such property.
        Assert.Equal(original.Identity, clonedDisplay.GetValue(Display.ClonedIdentityPropertyName, string.Empty));
        Assert.Equal(3, clonedDisplay.GetValue("LineWidth", 0));
        Assert.Null(original.GetProperty(Display.ClonedIdentityPropertyName));
    }
}
