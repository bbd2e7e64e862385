using System;

namespace RENVINIX.Atlas.Platform.Diagnostics.RecordProviders
{
    /// <summary>
    /// Converts the current time into a count of 100 ns steps, multiplied by 100, measured from
    /// midnight of the reference date.
    /// </summary>
    internal sealed class SqlRaceMetricsTime
    {
        private readonly DateTime referenceDate;

        public SqlRaceMetricsTime(DateTime referenceDate)
        {
            this.referenceDate = referenceDate;

            DateTime midnightReferenceUtcTime = referenceDate.Date;
            // The reference date's own date is used, so its time of day is ignored and the offset
            // always starts from midnight.
            ReferenceTime = midnightReferenceUtcTime.Ticks * 100; /* The underlying clock is based on 100ns steps */
        }

        public long Now
        {
            get
            {
                // For UTC or Unspecified references, UtcNow is used. Only a Local reference gets
                // local wall-clock time.
                if (referenceDate.Kind != DateTimeKind.Local)
                {
                    return DateTime.UtcNow.Ticks * 100 - ReferenceTime; ////The underlying clock is based on 100ns steps
                }
                DateTime convertedUtc = TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, TimeZoneInfo.Local); // if it is local we don't want to store UTC
                /* The underlying clock is based on 100ns steps */
                return convertedUtc.Ticks * 100 - ReferenceTime;
            }
        }

        internal long ReferenceTime { get; }
    }
}
