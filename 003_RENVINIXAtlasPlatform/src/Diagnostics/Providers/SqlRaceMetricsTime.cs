using System;

namespace RENVINIX.Atlas.Platform.Diagnostics.Providers
{
    /// <summary>
    /// Clock that can be used to get SqlRace compatible time in nanoseconds.
    /// </summary>
    internal sealed class SqlRaceMetricsTime
    {
        private readonly DateTime referenceDate;
        private readonly long referenceTime;

        /// <summary>
        /// Initialize a new instance
        /// </summary>
        /// <param name="referenceDate">A time value expressed in UTC or local time, whose date will be considered equal to 0</param>
        public SqlRaceMetricsTime(DateTime referenceDate)
        {
            this.referenceDate = referenceDate;
            // Ticks are 100 ns units, so multiplying by 100 gives nanoseconds; only the date part
            // is kept, so zero is midnight of the reference day. For example, a date with 10 ticks
            // past some midnight still gives the midnight value.
            referenceTime = (referenceDate.Date).Ticks * 100;
        }

        /// <summary>
        /// Gets the time value for now, relative to the reference date specified at construction.
        /// </summary>
        /// <remarks>If the reference date specified a local time, the converted time will be local.
        /// If the reference date specified a UTC time, this will be UTC.
        /// </remarks>
        public long Now
        {
            get
            {
                DateTime now;
                // The kind of "now" follows the reference date's kind so both values are on the
                // same clock; Unspecified is treated as UTC.
                now = referenceDate.Kind == DateTimeKind.Local
                    ? TimeZone.CurrentTimeZone.ToLocalTime(DateTime.UtcNow)
                    : DateTime.UtcNow;
                // Example: at 00:00:01 on the reference day this returns 1,000,000,000
                // nanoseconds.
                return now.Ticks * 100 - referenceTime;
            }
        }

        /// <summary>
        /// The reference midnight in nanoseconds, as subtracted by Now.
        /// </summary>
        internal long ReferenceTime
        {
            get { return referenceTime; }
        }
    }
}
