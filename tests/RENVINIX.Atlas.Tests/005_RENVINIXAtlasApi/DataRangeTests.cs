/*
 * Checks DataRange arithmetic on long values. It covers subtracting one range from another, the
 * centre, frequency and sample interval derived from the ends, and which ranges count as in range
 * or overlapping when they only touch.
 */
namespace RENVINIX.Atlas.Tests.Api;

using RENVINIX.Atlas.Api.Data;

public class DataRangeTests
{
    [Fact]
    public void SubtractingAKnownRangeLeavesTheUncoveredPieces()
    {
        var range = new DataRange(0, 100);

        var inside = range.Subtract(new DataRange(40, 60));
        var overEnd = range.Subtract(new DataRange(50, 200));
        var overStart = range.Subtract(new DataRange(-10, 30));

        // The piece before the cut ends one below the cut's start (39), while the piece after it
        // starts at the cut's end itself (60).
        Assert.Equal(new[] { (0L, 39L), (60L, 100L) }, inside.Select(r => (r.Start, r.End)));
        Assert.Equal(new[] { (0L, 49L) }, overEnd.Select(r => (r.Start, r.End)));
        Assert.Equal(new[] { (30L, 100L) }, overStart.Select(r => (r.Start, r.End)));
        // A cut covering the whole range leaves nothing.
        Assert.Empty(range.Subtract(new DataRange(-5, 105)));
        // A cut that only touches the end returns the original instance itself.
        Assert.Same(range, range.Subtract(new DataRange(100, 200)).Single());
    }

    [Fact]
    public void LengthCentreSamplesAndOffsetFollowTheEnds()
    {
        // The ends are given in reverse and are swapped. With 200 as the third argument, the
        // interval is 2,000,000,000 / 200 = 10,000,000, and the frequency is 1,000,000,000 /
        // 10,000,000 = 100.
        var range = new DataRange(2_000_000_000, 0, 200);

        Assert.Equal((0L, 2_000_000_000L), (range.Start, range.End));
        Assert.Equal(1_000_000_000L, range.Center);
        Assert.Equal(100.0, range.Frequency);
        Assert.Equal(10_000_000L, range.SampleInterval);
        Assert.True(range.AddOffset(5).IsEqualTo(5, 2_000_000_005));
    }

    [Fact]
    public void TouchingRangesAreInRangeButDoNotOverlap()
    {
        var range = new DataRange(0, 100);
        var touching = new DataRange(100, 200);

        Assert.True(range.CheckIsInRange(touching));
        Assert.False(range.Overlaps(touching));
        // A lap that starts at 50 and has a null end time counts as overlapping.
        Assert.True(range.Overlaps(Fake<ILap>.Create().Answer("StartTime", 50L).Answer("EndTime", (long?)null).Object));
    }
}
