/*
 * Wraps a nanosecond count and exposes it as a TimeSpan, truncated to 100 ns ticks.
 */
using System;

namespace RENVINIX.Atlas.Api.Extensions;

public class LongFormatter
{
    private readonly long value;

    public LongFormatter(long value)
    {
        this.value = value;
    }

    public TimeSpan TimeSpan => NanosecondExtensions.ToTimeSpan(value);
}
