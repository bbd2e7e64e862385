/*
 * Immutable bundle of update-interval limits for waveform, statistics and scatterplot data
 * requests and display refreshes, plus a backfill interval. Only the backfill interval can change
 * after construction.
 */
using System;

namespace RENVINIX.Atlas.Api.Presentation.Displays
{
    public sealed class MaximumUpdateIntervals
    {
        /// <summary>
        /// The second parameter is an int rather than a TimeSpan, so positional arguments must
        /// follow this exact order. No value is validated.
        /// </summary>
        public MaximumUpdateIntervals(
            TimeSpan waveformDataRequestsMaximumUpdateInterval,
            int backfillDataRequestsUpdateInterval,
            TimeSpan statisticsDataRequestsMaximumUpdateInterval,
            TimeSpan waveformDisplayRefreshMaximumUpdateInterval,
            TimeSpan scatterplotDataRequestsMaximumUpdateInterval,
            TimeSpan scatterplotDisplayRefreshMaximumUpdateInterval)
        {
            WaveformDataRequestsMaximumUpdateInterval = waveformDataRequestsMaximumUpdateInterval;
            BackfillDataRequestsUpdateInterval = backfillDataRequestsUpdateInterval;
            StatisticsDataRequestsMaximumUpdateInterval = statisticsDataRequestsMaximumUpdateInterval;
            WaveformDisplayRefreshMaximumUpdateInterval = waveformDisplayRefreshMaximumUpdateInterval;
            ScatterplotDataRequestsMaximumUpdateInterval = scatterplotDataRequestsMaximumUpdateInterval;
            ScatterplotDisplayRefreshMaximumUpdateInterval = scatterplotDisplayRefreshMaximumUpdateInterval;
        }

        /// <summary>
        /// The only mutable member, and the only one typed as int rather than TimeSpan.
        /// </summary>
        public int BackfillDataRequestsUpdateInterval { get; set; }

        public TimeSpan ScatterplotDataRequestsMaximumUpdateInterval { get; }

        public TimeSpan ScatterplotDisplayRefreshMaximumUpdateInterval { get; }

        public TimeSpan StatisticsDataRequestsMaximumUpdateInterval { get; }

        public TimeSpan WaveformDataRequestsMaximumUpdateInterval { get; }

        public TimeSpan WaveformDisplayRefreshMaximumUpdateInterval { get; }
    }
}
