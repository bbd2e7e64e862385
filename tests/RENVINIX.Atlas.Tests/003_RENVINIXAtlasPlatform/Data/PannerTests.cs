/*
 * Builds a panner from PannerFactory out of fakes and checks skipping and rate stepping. The timer
 * factory hands out a fake timer, so the clock moves only through the panner's own calls. The
 * session runs from 1 s to 11 s, with a timebase of 1 s to 3 s, a two-second view.
 */
namespace RENVINIX.Atlas.Tests.Platform.Data;

using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.AxisMapping;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Data;
using RENVINIX.Atlas.Api.Data.Panning;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Timers;
using RENVINIX.Atlas.Platform.Data.Panning;
using RENVINIX.Atlas.Tests.Api;

public class PannerTests
{
    private const long Second = 1_000_000_000L;
    /// <summary>
    /// Returns its first two arguments as the range, so x-axis ranges equal time ranges.
    /// </summary>
    private readonly IXAxisMappingInstance mapping = Fake<IXAxisMappingInstance>.Create()
        .Answer("CalculateGenericRange", args => new GenericDataRange((long)args[0], (long)args[1])).Object;
    private readonly IPanner panner;

    public PannerTests()
    {
        var timers = Fake<ITimerFactory>.Create().Answer("Create", Fake<ITimer>.Create().Object);
        var session = Fake<ICompositeSessionController>.Create()
            .Answer("StartTime", 1 * Second)
            .Answer("EndTime", 11 * Second)
            .Answer("Timebase", new DataRange(1 * Second, 3 * Second))
            .Answer("SessionControllers", new List<ISessionController>());
        this.panner = new PannerFactory(timers.Object, Fake<IShutdownProcessRegistry>.Create().Object, Fake<IDefaultXAxisMappingProvider>.Create().Object, Fake<ILogger>.Create().Object).Create();
        this.panner.SetSession(session.Object);
    }

    [Fact]
    public void SkippingToEitherEndStopsAtTheSessionEndOrOneViewWidthInAndPauses()
    {
        this.panner.Play(this.mapping);
        this.panner.SkipToSessionEnd(this.mapping);
        // Skipping to the end lands on the session's EndTime, 11 s.
        Assert.Equal(11 * Second, this.panner.ClockTime);
        Assert.Equal(PanningState.Paused, this.panner.State());

        this.panner.SkipToSessionStart(this.mapping);
        // The start skip lands one view width in: 1 s + (3 s − 1 s) = 3 s.
        Assert.Equal(3 * Second, this.panner.ClockTime);
        Assert.Equal(PanningState.Paused, this.panner.State());
    }

    [Fact]
    public void FastForwardAndRewindStepThroughTheRatesUpTo128EitherWay()
    {
        // Each forward call doubles the rate, from 2 up to 128, and the eighth call stays at 128.
        // The panner is Playing afterwards.
        Assert.Equal(new long[] { 2, 4, 8, 16, 32, 64, 128, 128 }, Enumerable.Range(0, 8).Select(_ => this.panner.ForwardSession(this.mapping)));
        Assert.Equal(PanningState.Playing, this.panner.State());
        var rewind = Enumerable.Range(0, 16).Select(_ => this.panner.RewindSession(this.mapping)).ToList();
        Assert.Equal(-128, rewind.Last());
        // Seven steps down from 128 reach 1 at rewind[6]; the later steps end at −128.
        Assert.Equal(1, rewind[6]);
    }
}
