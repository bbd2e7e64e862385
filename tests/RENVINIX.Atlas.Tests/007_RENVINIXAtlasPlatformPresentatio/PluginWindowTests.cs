namespace RENVINIX.Atlas.Tests.PlatformPresentation;

using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Diagnostics;
using RENVINIX.Atlas.Api.Presentation.Plugins;
using RENVINIX.Atlas.Api.Presentation.Signals;
using RENVINIX.Atlas.Platform.Plugins;
using RENVINIX.Atlas.Platform.Presentation.Wpf;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Initialisers;
using RENVINIX.Atlas.Tests.Api;

/// <summary>
/// The tool windows that plugins supply (error filter, event filter, parameter browser) open from
/// the plugin group their initialiser put them in.
/// </summary>
public class PluginWindowTests
{
    [Fact]
    public void TheErrorFilterWindowOpensFromItsSignalAndFromTheWindowLoader()
    {
        var shown = 0;
        var plugin = Fake<IAtlasErrorFilterPlugin>.Create()
            .Answer(nameof(IAtlasErrorFilterPlugin.IsEnabled), true)
            .Answer(nameof(IAtlasErrorFilterPlugin.Show), _ => shown++).Object;
        var plugins = new AtlasPluginManager(Fake<ILogger>.Create().Object);
        var signals = new TestSignalBus();
        var initialiser = new AtlasErrorFilterPluginInitialiser(plugins, new[] { plugin }, Fake<IAtlasMetrics>.Create().Object, Fake<ILogger>.Create().Object, signals);
        var windows = new WindowLoader(null, null, null, plugins, null, null, signals);

        // Nothing is shown before the initialiser has put the plugin in its group.
        signals.Send(new ShowErrorFilter());
        Assert.Equal(0, shown);

        initialiser.Initialise();
        signals.Send(new ShowErrorFilter());
        windows.ShowErrorFilterWindow();
        // The loader looks in the error filter group only.
        windows.ShowEventFilterWindow();
        windows.ShowParameterBrowser();
        Assert.Equal(2, shown);
    }
}
