/*
 * Tests formatting of nanosecond counts as clock times: the fraction is cut, not rounded, to the
 * digits asked for, and times wrap after a day.
 */
namespace RENVINIX.Atlas.Tests.Api;

using RENVINIX.Atlas.Api.Extensions;

public class NanosecondExtensionsTests
{
    [Fact]
    public void TimeStringShowsHoursMinutesSecondsAndTruncatedFraction()
    {
        long time = (((1L * 3600) + (2 * 60) + 3) * 1_000_000_000L) + 456_789_000L;

        Assert.Equal("01:02:03.456", time.ToTimeString());
        // .456789 cut to one digit is .4. A negative digit count drops the fraction, as zero does.
        Assert.Equal("01:02:03.4", time.ToTimeString(1));
        Assert.Equal("01:02:03", time.ToTimeString(0));
        Assert.Equal("01:02:03", time.ToTimeString(-1));
    }

    [Fact]
    public void TimeStringWrapsAtADayAndAddsTheEpochTimeOfDay()
    {
        long day = 86_400_000_000_000L;
        long time = day + (5 * 1_000_000_000L);

        Assert.Equal("00:00:05.000", time.ToTimeString());
        // Five seconds past a whole day, plus the 10:00 time of day, gives 10:00:05.
        Assert.Equal("10:00:05.000", time.ToTimeString(new DateTime(2020, 1, 1, 10, 0, 0), 3));
    }
}
