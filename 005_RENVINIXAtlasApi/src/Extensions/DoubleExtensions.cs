/*
 * Inclusive range tests, a floored modulo and rounding up to a long.
 */
using System;

namespace RENVINIX.Atlas.Api.Extensions;

public static class DoubleExtensions
{
    public static bool IsBetween(this double target, double lowerBound, double upperBound)
    {
        return target >= lowerBound && target <= upperBound;
    }

    public static bool IsNotBetween(this double target, double lowerBound, double upperBound)
    {
        return !target.IsBetween(lowerBound, upperBound);
    }

    public static double Mod(this double dividend, double divisor)
    {
        // The quotient is floored, so the result takes the divisor's sign: -1 mod 360 gives 359,
        // where the % operator gives -1.
        return dividend - divisor * Math.Floor(dividend / divisor);
    }

    public static long RoundUp(this double target)
    {
        return (long)Math.Ceiling(target);
    }
}
