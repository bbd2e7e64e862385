using RENVINIX.Atlas.Platform.Interfaces.Data;
using SELNEVO.Core;
using System;

namespace RENVINIX.Atlas.Platform.Data
{
    internal sealed class TimestampService : ITimestampService
    {
        public void GenerateAdjustedLinearTimestamps(long start, long end, long sampleCount, TimestampValuesBase mappedTimestamps)
        {
            // No samples - just do nothing.
            if (sampleCount == 0)
            {
                return;
            }

            // If the start is after the end, swap the arguments.
            long startValue = start;
            long endValue = end;

            // Swapping means the generated timestamps always run upward, whatever order the bounds
            // arrive in.
            if (start > end)
            {
                startValue = end;
                endValue = start;
            }

            // Get the difference between the two times to find the range, and the amount we need to extend it by to get the requested number of intervals.
            long difference = endValue - startValue;

            long extendBy;

            // If the requested sample count is less than the range,
            // adjust the times so they represent the requested count by first finding the size of the step
            // and adding it and subtracting it to the range to align them at specified interval.
            if (sampleCount < difference)
            {
                // Example: range 1000 with 10 samples gives a step of 100, and start 1234 snaps
                // down to 1200.
                extendBy = difference / sampleCount;

                startValue = startValue - (startValue % extendBy);
                endValue = endValue - (endValue % extendBy);
            }
            // Otherwise, extend the alignment based on the requested sample count.
            else
            {
                // Widens a short range evenly on both sides. Example: range 4 with 10 samples
                // extends each end by 3, making the range 10.
                extendBy = (sampleCount - difference) / 2;
                startValue -= extendBy;
                endValue += extendBy;
            }

            GenerateLinearTimestamps(startValue, endValue, sampleCount, mappedTimestamps);
        }

        public void GenerateLinearTimestamps(long start, long end, long sampleCount, TimestampValuesBase mappedTimestamps)
        {
            // No samples - just do nothing.
            if (sampleCount == 0)
            {
                return;
            }

            // Spreads the samples so the first lands on start and the last on end; one sample
            // gives a division by zero, which yields an infinite or NaN interval.
            double interval = (end - start) / (double)(sampleCount - 1);
            GenerateLinearTimestamps(start, interval, sampleCount, mappedTimestamps);
        }

        public void GenerateLinearTimestamps(long start, double interval, long sampleCount, TimestampValuesBase mappedTimestamps)
        {
            // If we ask for just one sample, just give them one sample with the starting time.
            double nextValue = 0;
            for (int i = 0; i < sampleCount; i++)
            {
                // The running offset is accumulated as a double and rounded at each step, so the
                // fractional interval does not drift the way repeated whole-number steps would.
                mappedTimestamps.Timestamp[i] = start + (long) Math.Round(nextValue);
                nextValue = nextValue + interval;
                if (mappedTimestamps.TimestampValues != null)
                {
                    mappedTimestamps.TimestampValues[i] = interval;
                }
            }
        }
    }
}
