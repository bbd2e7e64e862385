namespace RENVINIX.Atlas.Tests.App;

using RENVINIX.Atlas.Api.Core;
using RENVINIX.Atlas.Client;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Docking.Interfaces;
using RENVINIX.Atlas.Tests.Api;
using Model = RENVINIX.Atlas.Api.Model;

public class AtlasDockSiteManagerTests
{
    /// <summary>
    /// A duplicated page's layout names the copy and its displays where the source's named the
    /// source and its displays.
    /// </summary>
    [Fact]
    public void ADuplicatedPagesLayoutNamesTheCopyAndItsDisplays()
    {
        var manager = new AtlasDockSiteManager();
        var page = new Model.Page();
        page.Initialize("Workbook");
        var display = new Model.Display { DisplayType = "Waveform" };
        display.Initialize(page.Identity);
        page.Displays.Add(display);
        manager.SetSerializedLayoutForWindow(page.Identity, $"<Layout page=\"{page.Identity}\"><Window id=\"{display.Identity}\" /></Layout>");

        var copy = page.Clone("Workbook");
        var layout = manager.DuplicateSerialisedLayout(page, copy);

        Assert.Equal($"<Layout page=\"{copy.Identity}\"><Window id=\"{copy.Displays[0].Identity}\" /></Layout>", layout);
        Assert.NotEqual(display.Identity, copy.Displays[0].Identity);
    }

    /// <summary>
    /// Later dock sites are linked with the first, the main one, once each; removing a display
    /// unlinks the dock sites nested in it and drops its layout.
    /// </summary>
    [Fact]
    public void DockSitesLinkWithTheMainOneAndGoWithTheirDisplay()
    {
        var manager = new AtlasDockSiteManager();
        var linked = new List<string>();
        var main = Fake<IAtlasDockSite>.Create()
            .Answer(nameof(IAtlasDockSite.LinkDockSite), args => { linked.Add("link " + ((IAtlasDockSite)args[0]).SerializationId); return null; })
            .Answer(nameof(IAtlasDockSite.UnlinkDockSite), args => { linked.Add("unlink " + ((IAtlasDockSite)args[0]).SerializationId); return null; })
            .Object;
        var nested = Fake<IDisplayDockSite>.Create()
            .Answer(nameof(IDisplayDockSite.SerializationId), "Nested")
            .Answer(nameof(IDisplayDockSite.ParentScopeIndentity), "Display1").Object;

        manager.LinkDockSite(main);
        manager.LinkDockSite(nested);
        manager.LinkDockSite(nested);
        var mainId = manager.GetMainDockSiteUniqueId();
        manager.SetSerializedLayoutForWindow("Display1", "<Layout />");
        manager.NotifyDisplayDockSiteRemoved(new ScopeIdentity("Display1"));

        Assert.Equal(new[] { "link Nested", "unlink Nested" }, linked);
        Assert.True(manager.FindHostDevice(mainId));
        Assert.Null(manager.GetSerialisedLayoutForWindow("Display1"));
    }
}
