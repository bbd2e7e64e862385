/*
 * Carries one mapping request: the time range, the offset flag, the sample timestamps and, per
 * alias, sample values aligned with those timestamps. The timestamp array is stored and exposed as
 * passed in, not copied.
 */
using System.Collections.Generic;
using RENVINIX.Atlas.Api.AxisMapping;
using System;

namespace RENVINIX.Atlas.Platform.AxisMapping
{
    internal class XAxisMappingInput : IXAxisMappingInput
    {
        public XAxisMappingInput(long startTime, long endTime, long[] timestamps, bool shouldOffsetToZero)
        {
            StartTime = startTime;
            EndTime = endTime;
            this.timestamps = timestamps;
            ShouldOffsetToZero = shouldOffsetToZero;
        }

        private readonly Dictionary<string, double[]> aliasedSamples = new Dictionary<string, double[]>();
        public IReadOnlyDictionary<string, double[]> AliasedSamples => aliasedSamples;

        readonly long[] timestamps;

        public long[] Timestamps => timestamps;
        public long StartTime { get; }

        public long EndTime { get; }

        public bool ShouldOffsetToZero { get; }

        /// <summary>
        /// Each sample array must match the timestamp count, or InvalidOperationException is
        /// thrown; a repeated alias makes Dictionary.Add throw ArgumentException.
        /// </summary>
        public void AddAliasedSamples(string alias, double[] samples)
        {
            if (samples.Length != timestamps.Length)
            {
                throw new InvalidOperationException("Samples list did not match size of timestamps array");
            }
            aliasedSamples.Add(alias, samples);
        }
    }
}
