/*
 * Tests how a manual offset, made of a time and a generic value, becomes a time offset or a
 * generic offset for a session. The result depends on the session's compare mode and on whether an
 * axis mapping is given. The fake mapping records each start time it is asked to measure from, so
 * the lap-mode test can check which lap or session start was used.
 */
namespace RENVINIX.Atlas.Tests.Api;

using RENVINIX.Atlas.Api.AxisMapping;
using RENVINIX.Atlas.Api.Data;
using RENVINIX.Atlas.Api.Data.Sessions;

public class ManualOffsetTests
{
    /// <summary>
    /// A mapping of one unit per millisecond from the start time.
    /// </summary>
    private readonly IXAxisMappingInstance mapping;

    /// <summary>
    /// Filled by the CalculateTimeFromValue answer in call order, and shared by every offset in a
    /// test.
    /// </summary>
    private readonly List<long> startTimes = new();

    public ManualOffsetTests()
    {
        // Arguments are read by position. For GetValueFromRelativeMovement, args[2] is the
        // relative time in nanoseconds. For CalculateTimeFromValue, args[1] is the start and
        // args[3] the value.
        this.mapping = Fake<IXAxisMappingInstance>.Create()
            .Answer("GetValueFromRelativeMovement", args => (long)args[2] / 1_000_000.0)
            .Answer("CalculateTimeFromValue", args =>
            {
                this.startTimes.Add((long)args[1]);
                // Returns an absolute time, the start plus the value in milliseconds, so the
                // expected offsets below are relative to that start.
                return (long)args[1] + (long)((double)args[3] * 1_000_000);
            })
            .Object;
    }

    private static ICompositeSessionController Session(SessionCompareMode mode, ILap lapUnderPoint = null, ILap fastestLap = null) =>
        Fake<ICompositeSessionController>.Create()
            .Answer("SessionCompareMode", mode)
            .Answer("StartTime", 1_000_000_000L)
            .Answer("GetLapUnderCurrentPoint", lapUnderPoint)
            .Answer("GetFastestLap", fastestLap)
            .Object;

    private static ILap Lap(long start, TriggerSource triggerSource) =>
        Fake<ILap>.Create().Answer("StartTime", start).Answer("TriggerSource", triggerSource).Object;

    [Fact]
    public void WholeSessionOffsetsConvertThroughTheAxisMappingFromSessionStart()
    {
        var session = Session(SessionCompareMode.WholeSession);

        // Value -3 maps to 1_000_000_000 - 3_000_000 from the session start, which gives a time
        // offset of -3_000_000 ns.
        Assert.Equal(-3_000_000L, new ManualOffset(0, -3).ToTimeOffset(session, this.mapping));
        // A generic value of 0 makes the time 2_500_000 ns map to 2.5 units. A non-zero value such
        // as 7 is returned as it is.
        Assert.Equal(2.5, new ManualOffset(2_500_000, 0).ToGenericOffset(session, this.mapping));
        Assert.Equal(7.0, new ManualOffset(2_500_000, 7).ToGenericOffset(session, this.mapping));
    }

    [Fact]
    public void WithoutAMappingTheTimeIsUsedInSeconds()
    {
        var offset = new ManualOffset(2_500_000_000, 4);

        // Without a mapping the generic offset is the time in seconds (2_500_000_000 ns gives
        // 2.5), the time offset is the raw time, and the value 4 is not used.
        Assert.Equal(2.5, offset.ToGenericOffset(Session(SessionCompareMode.WholeSession), null));
        Assert.Equal(2_500_000_000L, offset.ToTimeOffset(Session(SessionCompareMode.WholeSession), null));
    }

    [Fact]
    public void LapModeMeasuresFromTheFastestLapUnlessTheLapUnderThePointIsADisplayRangeLap()
    {
        var fastest = Lap(5_000_000_000, TriggerSource.Start);

        var fromFastest = Session(SessionCompareMode.SingleLap, Lap(2_000_000_000, TriggerSource.Start), fastest);
        var fromDisplayRange = Session(SessionCompareMode.SingleLap, Lap(2_000_000_000, TriggerSource.DisplayRange), fastest);
        var noLap = Session(SessionCompareMode.SingleLap);

        Assert.Equal(3_000_000L, new ManualOffset(0, 3).ToTimeOffset(fromFastest, this.mapping));
        Assert.Equal(3_000_000L, new ManualOffset(0, 3).ToTimeOffset(fromDisplayRange, this.mapping));
        Assert.Equal(0L, new ManualOffset(0, 3).ToTimeOffset(noLap, this.mapping));
        // The first call measured from the fastest lap at 5 s. The second measured from the
        // display-range lap under the point at 2 s. The session with no lap gave 0 and recorded no
        // start.
        Assert.Equal(new[] { 5_000_000_000L, 2_000_000_000L }, this.startTimes);
        // Equality allows generic values that differ by 1e-12.
        Assert.Equal(new ManualOffset(5, 1.0), new ManualOffset(5, 1.0 + 1e-12));
    }
}
