/*
 * Converts nanosecond counts to and from DateTime, TimeSpan and Stopwatch time, and formats them
 * as hh:mm:ss clock strings with up to nine fractional digits. DateTime and TimeSpan ticks are 100
 * ns, so those conversions multiply or divide by 100, while the DateTime overloads drop the
 * sub-millisecond part through AddMilliseconds. The epoch-aware ToTimeString overloads all end in
 * the pointer-based formatter, which uses multiply-and-shift steps in place of division to split
 * out each digit.
 */
using System;

namespace RENVINIX.Atlas.Api.Extensions;

public static class NanosecondExtensions
{
    public const int MaximumNanosecondYear = 292;
    public const long NanosecondsPerDay = 86_400_000_000_000;
    public const int NanosecondsPerMillisecond = 1_000_000;
    public const int NanosecondsPerSecond = 1_000_000_000;
    public const long NanosecondsPerMinute = 60_000_000_000;

    public static long ElapsedNanoseconds(this System.Diagnostics.Stopwatch stopwatch)
    {
        // Seconds as a double are scaled by 1e9 and truncated toward zero by the cast, so
        // precision is bounded by the double.
        return (long) (stopwatch.Elapsed.TotalSeconds * 1e9);
    }

    public static DateTime ToDateTime(this long nanoseconds, DateTime epochDate)
    {
        // Integer division drops the sub-millisecond remainder before adding, e.g. 1_500_999 ns
        // adds 1 ms.
        return epochDate.AddMilliseconds(nanoseconds / NanosecondsPerMillisecond);
    }

    /// <summary>
    /// Counts from DateTime.MinValue, so a duration such as a lap time formats as its own minutes
    /// and seconds.
    /// </summary>
    public static DateTime ToDateTime(this long nanoseconds)
    {
        return ToDateTime(nanoseconds, DateTime.MinValue);
    }

    public static long ToNanoseconds(this DateTime time)
    {
        // DateTime ticks are 100 ns each and count from DateTime.MinValue, so the result is
        // nanoseconds since that point.
        return time.Ticks * 100;
    }

    public static long ToNanoseconds(this TimeSpan time)
    {
        return time.Ticks * 100;
    }

    public static TimeSpan ToTimeSpan(this long time)
    {
        // Truncates to whole 100 ns ticks, e.g. 1_234 ns becomes 12 ticks.
        return new TimeSpan(time / 100);
    }

    public static string ToTimeString(this double nanoseconds, short millisecondFractionalCount)
    {
        // The cast drops any fraction of a nanosecond, and no epoch is applied.
        return ToTimeString((long)nanoseconds, null, millisecondFractionalCount);
    }

    public static string ToDateTimeString(this double nanoseconds, DateTime epochDate)
    {
        // Divides as a double, so fractional milliseconds are kept here, though only the date part
        // appears in the short date string.
        DateTime time = epochDate.AddMilliseconds(nanoseconds / NanosecondsPerMillisecond);
        return time.ToShortDateString();
    }

    public static string ToTimeString(this long nanoseconds, DateTime? epoch, short millisecondFractionalCount = 3)
    {
        long computedNanoseconds = nanoseconds;
        if (epoch is not null)
        {
            // Only the epoch's time of day is added and its date is ignored, so an epoch at 10:00
            // plus 90 s of nanoseconds formats as 10:01:30.000.
            computedNanoseconds += epoch.Value.TimeOfDay.Ticks * 100;
        }

        return ToTimeString(computedNanoseconds, millisecondFractionalCount);
    }

    /// <summary>
    /// Return a time string that truncates the second fractional portion based on the count
    /// </summary>
    /// <param name="millisecondFractionalCount">
    /// Value of the decimal will be displayed to the nearest digit of the count. If count is &lt;= 0, the decimal is excluded.
    /// </param>
    public static unsafe string ToTimeString(this long nanoseconds, short millisecondFractionalCount = 3)
    {
        //1 day = 86_400_000_000_000`
        var day = nanoseconds / NanosecondsPerDay;
        // Whole days are discarded, so 25 hours formats as 01:00:00.
        nanoseconds -= day * NanosecondsPerDay;

        //hh:mm:ss.SSSZ
        char[] c = millisecondFractionalCount > 0 ? new char[2 + 3 + 3 + 1 + millisecondFractionalCount] : new char[2 + 3 + 3];
        fixed (char* a = &c[0])
        {
            // Despite the name, this holds the whole milliseconds of the day and is whittled down
            // to the millisecond part as hours, minutes and seconds are taken out: for
            // 3_723_456_000_000 ns it starts at 3_723_456, q4 becomes 1, minutes 2 and c5 3,
            // leaving 456, so the output is 01:02:03.456.
            int hours = (int)((nanoseconds / NanosecondsPerMillisecond) % NanosecondsPerDay);
            int q4 = (int)((Math.BigMul(hours >> 7, 0b100101010010000101111101) >> 38));
            hours -= 3600000 * q4;

            int minutes = (int)(Math.BigMul(hours >> 5, 0b1000101111001111011010) >> 32);
            hours -= 60000 * minutes;

            int seconds;
            int temp;

            // the following magic numbers come from forcing n/1000 to be replaced with n*(2^n)/(1000*(2^n))
            // doing this allows the value to not have precision issues
            // n*2^n
            int c5 = (hours >> 3) * 0b10000011000100101 >> 23;
            // n
            hours -= 1000 * c5;

            temp = q4 * 0b1101 >> 7;
            // temp is the tens digit, since the next line subtracts 10 × temp to get the units;
            // adding 48 turns a digit into its character.
            a[0] = (char)(temp + 48);
            a[1] = (char)(q4 - 10 * temp + 48);
            a[2] = ':';
            temp = minutes * 0b1101 >> 7;
            a[3] = (char)(temp + 48);
            a[4] = (char)(minutes - 10 * temp + 48);
            a[5] = ':';

            temp = c5 * 0b1101 >> 7;
            a[6] = (char)(temp + 48);
            a[7] = (char)(c5 - 10 * temp + 48);

            // A count below 1 returns the eight-character hh:mm:ss with no dot.
            if (millisecondFractionalCount < 1)
            {
                return new string(c);
            }

            a[8] = '.';

            // Removes the whole hours, minutes, seconds and milliseconds, leaving only the
            // sub-millisecond nanoseconds, 0 to 999_999, for fractional digits four to nine.
            var remainingNanoseconds = (int) (nanoseconds 
                                              - q4 * (long) 3600 * NanosecondsPerSecond
                                              - minutes * NanosecondsPerMinute
                                              - c5 * (long) NanosecondsPerSecond
                                              - hours * NanosecondsPerMillisecond);
            //milliseconds
            temp = hours * 0b101001 >> 12;
            // Writes the hundreds digit of the milliseconds; seconds is then reused to hold the
            // remaining two digits.
            a[9] = (char)(temp + 48);
            seconds = hours - 100 * temp;
            if (millisecondFractionalCount < 2)
            {
                return new string(c);
            }
            temp = seconds * 0b11001101 >> 11;
            a[10] = (char)(temp + 48);
            seconds -= 10 * temp;
            if (millisecondFractionalCount < 3)
            {
                return new string(c);
            }
            a[11] = (char)(seconds + 48);

            if (millisecondFractionalCount < 4)
            {
                return new string(c);
            }

            // the following magic numbers come from forcing n/100_000 to be replaced with n*(2^n)/(100_000*(2^n))
            temp = (int)(remainingNanoseconds * 0b1010011111001L >>> 29);
            // Digits four to nine come from the sub-millisecond remainder, largest place first, so
            // a remainder of 789_012 writes 7, 8, 9, 0, 1, 2; each count check returns once the
            // requested number of digits has been written.
            a[12] = (char)(temp + 48);
            remainingNanoseconds -= 100000 * temp;
            if (millisecondFractionalCount < 5)
            {
                return new string(c);
            }
            temp = remainingNanoseconds * 0b1101000110111 >> 26;
            a[13] = (char)(temp + 48);
            remainingNanoseconds -= 10000 * temp;
            if (millisecondFractionalCount < 6)
            {
                return new string(c);
            }
            temp = remainingNanoseconds * 0b10000011000101 >> 23;
            a[14] = (char)(temp + 48);
            remainingNanoseconds -= 1000 * temp;
            if (millisecondFractionalCount < 7)
            {
                return new string(c);
            }
            temp = remainingNanoseconds * 0b1010001111011 >> 19;
            a[15] = (char)(temp + 48);
            remainingNanoseconds -= 100 * temp;
            if (millisecondFractionalCount < 8)
            {
                return new string(c);
            }
            temp = remainingNanoseconds * 0b110011001101 >> 15;
            a[16] = (char)(temp + 48);
            remainingNanoseconds -= 10 * temp;
            if (millisecondFractionalCount < 9)
            {
                return new string(c);
            }
            a[17] = (char)(remainingNanoseconds + 48);
        }

        return new string(c);
    }
}
