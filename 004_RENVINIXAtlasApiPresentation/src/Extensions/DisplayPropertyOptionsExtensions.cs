/*
 * Converts an auto data refresh rate in hertz into the TimeSpan between refreshes by looking it up
 * in a fixed table. Any value with no entry falls back to 0.2 seconds.
 */
using RENVINIX.Atlas.Api.Presentation.CommonDisplayProperties;
using System;
using System.Collections.Generic;

namespace RENVINIX.Atlas.Api.Presentation.Extensions
{
    public static class DisplayPropertyOptionsExtensions
    {
        /// <summary>
        /// 0.2 seconds, the same interval the table gives for Five; it is returned for any enum
        /// value with no entry.
        /// </summary>
        private static readonly TimeSpan DefaultTimeSpan = TimeSpan.FromSeconds(0.20);

        /// <summary>
        /// Each interval is one second divided by the rate: Two gives 0.5 s, Twenty gives 0.05 s
        /// and Rate4 gives 0.25 s. Thirty uses 0.034 s, which is 1/30 (0.0333) rounded up.
        /// </summary>
        private static readonly
            Dictionary<DisplayPropertyOptions.AutoDataRefreshRatesHz, TimeSpan> DisplayPropertyOptionsTimeSpanDictionary =
                new()
                {
                    { DisplayPropertyOptions.AutoDataRefreshRatesHz.One, TimeSpan.FromSeconds(1) },
                    { DisplayPropertyOptions.AutoDataRefreshRatesHz.Two, TimeSpan.FromSeconds(0.5) },
                    { DisplayPropertyOptions.AutoDataRefreshRatesHz.Five, TimeSpan.FromSeconds(0.2) },
                    { DisplayPropertyOptions.AutoDataRefreshRatesHz.Ten, TimeSpan.FromSeconds(0.1) },
                    { DisplayPropertyOptions.AutoDataRefreshRatesHz.Twenty, TimeSpan.FromSeconds(0.05) },
                    { DisplayPropertyOptions.AutoDataRefreshRatesHz.Thirty, TimeSpan.FromSeconds(0.034) },
                    { DisplayPropertyOptions.AutoDataRefreshRatesHz.Rate4, TimeSpan.FromSeconds(0.25) }
                };

        /// <summary>
        /// Extension method to convert <see cref="DisplayPropertyOptions.AutoDataRefreshRatesHz"/>
        /// into <see cref="TimeSpan"/>.
        /// Default will be 5 Hz.
        /// </summary>
        /// <param name="displayPropertyOptions">The <see cref="DisplayPropertyOptions.AutoDataRefreshRatesHz"/> to convert.</param>
        /// <returns>A new <see cref="TimeSpan"/> object.</returns>
        public static TimeSpan ConvertToTimeSpan(
            this DisplayPropertyOptions.AutoDataRefreshRatesHz displayPropertyOptions)
        {
            // TryGetValue avoids a KeyNotFoundException, so an integer cast to the enum with no
            // table entry returns DefaultTimeSpan.
            if (!DisplayPropertyOptionsTimeSpanDictionary.TryGetValue(displayPropertyOptions,
                    out var timeSpan))
            {
                return DefaultTimeSpan;
            }

            return timeSpan;
        }
    }
}
