/*
 * Builds two fixed, read-only tables that map a minimum time span, converted with ToNanoseconds,
 * to a label pattern and a number of fractional-second digits: one table for x-axis labels and one
 * for cursor labels.
 */
using RENVINIX.Atlas.Api.AxisMapping;
using RENVINIX.Atlas.Api.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace RENVINIX.Atlas.Platform.AxisMapping
{
    internal class TimeFormatProvider : ITimeFormatProvider
    {
        /// <summary>
        /// Creates a new TimeFormatProvider object with values of the format  TimeSpanInNanoseconds, ValueFormat
        /// </summary>       
        public TimeFormatProvider()
        {
            // Keys are inserted largest first, because TimeAxis takes the first entry whose
            // threshold the range reaches; ranges of a second or more drop the milliseconds from
            // their labels.
            var formatValuesWithFractionalSecondDigits = new Dictionary<long, ValueFormat>
            {
                { (TimeSpan.FromMilliseconds(1000).ToNanoseconds()), new ValueFormat("HH:mm:ss", 0) },
                { (TimeSpan.FromMilliseconds(500).ToNanoseconds()), new ValueFormat("HH:mm:ss.fff", 3) },
            };
            this.XAxisTimeFormatValues = new ReadOnlyDictionary<long, ValueFormat>(formatValuesWithFractionalSecondDigits);

            // The single cursor entry always shows three fractional digits.
            var cursorFormatValuesWithFractionalSecondDigits = new Dictionary<long, ValueFormat>
            {
                { (TimeSpan.FromMilliseconds(1000).ToNanoseconds()), new ValueFormat("HH:mm:ss.fff", 3) },
            };
            this.CursorTimeFormatValues = new ReadOnlyDictionary<long, ValueFormat>(cursorFormatValuesWithFractionalSecondDigits);

        }

        public ReadOnlyDictionary<long, ValueFormat> XAxisTimeFormatValues { get; private set; }

        public ReadOnlyDictionary<long, ValueFormat> CursorTimeFormatValues { get; private set; }


    }
}
