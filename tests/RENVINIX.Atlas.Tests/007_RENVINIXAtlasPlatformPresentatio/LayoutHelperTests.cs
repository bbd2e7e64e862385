/*
 * Tests the layout helper, which maps a display count to a named layout and a layout name to its
 * serialised document, with one placeholder per pane.
 */
namespace RENVINIX.Atlas.Tests.PlatformPresentation;

using RENVINIX.Atlas.Platform.Presentation.Wpf.Workbooks.Import;

public class LayoutHelperTests
{
    [Fact]
    public void DisplayCountChoosesANamedLayoutWithOnePanePerDisplay()
    {
        var helper = new LayoutHelper();

        // The import asks with index 0: two displays side by side, three as two over one.
        Assert.Equal("2h", helper.DisplayCountToLayout(2, 0));
        Assert.Equal("2t1b", helper.DisplayCountToLayout(3, 0));
        // Eleven displays, with no layout of their own, get the 4x3 grid.
        Assert.Equal("4x3", helper.DisplayCountToLayout(11, 0));

        var layout = helper.GetDisplayDocLayoutForLayout("2t1b");
        // Splitting on the placeholder gives one piece more than there are placeholders, so three
        // panes give four pieces.
        Assert.Equal(3, layout.Split("[DisplaySerializationIdPlaceHolder]").Length - 1);
        // An unknown layout name gives an empty string rather than an exception.
        Assert.Equal(string.Empty, helper.GetDisplayDocLayoutForLayout("no such layout"));
    }

    [Fact]
    public void CountsAboveThirtyBuildTheOverflowLayoutOnceAndReuseIt()
    {
        var helper = new LayoutHelper();

        // 34 displays are a 6x5 grid plus 4 more panes, named 6x5+4.
        Assert.Equal("6x5+4", helper.DisplayCountToLayout(34, 0));
        var layout = helper.GetDisplayDocLayoutForLayout("6x5+4");
        Assert.NotEqual(string.Empty, layout);

        Assert.Equal("6x5+4", helper.DisplayCountToLayout(34, 0));
        // Assert.Same checks reference identity, so the second lookup returned the stored document
        // instead of building it again.
        Assert.Same(layout, helper.GetDisplayDocLayoutForLayout("6x5+4"));
    }
}
