using System;

namespace RENVINIX.Atlas.Api
{
    /// <summary>
    /// Floating-point comparison with a tolerance, and linear interpolation.
    /// </summary>
    public static class ExtendedMath
    {
        /// <summary>
        /// The tolerance <see cref="Is"/> and <see cref="IsNot"/> compare with.
        /// </summary>
        public const double Epsilon = 1e-10;

        public static bool Is(double value, double other)
        {
            return IsApproximately(value, other, Epsilon);
        }

        public static bool IsNot(double value, double other)
        {
            return !Is(value, other);
        }

        public static bool IsApproximately(double value, double other, double tolerance)
        {
            return value.Equals(other) || Math.Abs(value - other) <= tolerance;
        }

        /// <summary>
        /// The value at <paramref name="ratio"/> of the way from <paramref name="from"/> to <paramref name="to"/>.
        /// </summary>
        public static double Lerp(double from, double to, double ratio)
        {
            return from + ((to - from) * ratio);
        }
    }
}
