/*
 * Turns an integer frequency into a Hertz value that converts implicitly to the TimeSpan of one
 * period.
 */
using System;

namespace RENVINIX.Atlas.Api.Conversions
{
    public static class ConversionExtensions
    {
        public static Hertz Hertz(this int value)
        {
            return new Hertz(value);
        }
    }

    public struct Hertz
    {
        private readonly double value;

        public Hertz(double hertz)
        {
            value = hertz;
        }

        public static implicit operator TimeSpan(Hertz hertz)
        {
            // A second is 10,000,000 ticks, so 50 hertz gives 200,000 ticks; the cast truncates
            // any fraction.
            return TimeSpan.FromTicks((long)(10000000.0 / hertz.value));
        }
    }
}
