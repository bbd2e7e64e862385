// Working replacement for the session-data library: parameter data access (cursor, samples, counts) and statistics.
namespace MESL.SqlRace.Domain
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using MESL.SqlRace.Domain.Infrastructure.DataPipeline;
    using MESL.SqlRace.Enumerators;
    using SELNEVO.Core;

    /// <summary>Time-ordered engineering values of one parameter.</summary>
    public readonly struct Series
    {
        public Series(long[] timestamps, double[] values)
        {
            this.Timestamps = timestamps;
            this.Values = values;
        }

        public long[] Timestamps { get; }

        public double[] Values { get; }

        public int Count => this.Timestamps?.Length ?? 0;

        public static Series Empty => new Series(Array.Empty<long>(), Array.Empty<double>());

        /// <summary>Index of the first sample at or after <paramref name="time"/>.</summary>
        public int LowerBound(long time)
        {
            int low = 0, high = this.Count;
            while (low < high)
            {
                var mid = (low + high) / 2;
                if (this.Timestamps[mid] < time)
                {
                    low = mid + 1;
                }
                else
                {
                    high = mid;
                }
            }

            return low;
        }

        /// <summary>Index of the first sample after <paramref name="time"/>.</summary>
        public int UpperBound(long time)
        {
            int low = 0, high = this.Count;
            while (low < high)
            {
                var mid = (low + high) / 2;
                if (this.Timestamps[mid] <= time)
                {
                    low = mid + 1;
                }
                else
                {
                    high = mid;
                }
            }

            return low;
        }

        public Series Slice(int from, int to)
        {
            from = Math.Max(0, from);
            to = Math.Min(this.Count, to);
            if (to <= from)
            {
                return Empty;
            }

            return new Series(this.Timestamps[from..to], this.Values[from..to]);
        }

        /// <summary>The value at a time: the sample there, else interpolated between neighbours or the one before.</summary>
        public (double Value, DataStatusType Status) ValueAt(long time, bool interpolate)
        {
            if (this.Count == 0)
            {
                return (double.NaN, DataStatusType.Missing);
            }

            if (time < this.Timestamps[0])
            {
                return (this.Values[0], DataStatusType.BeforeStart);
            }

            if (time > this.Timestamps[this.Count - 1])
            {
                return (this.Values[this.Count - 1], DataStatusType.AfterEnd);
            }

            var index = this.LowerBound(time);
            if (this.Timestamps[index] == time)
            {
                return (this.Values[index], DataStatusType.Sample);
            }

            var before = index - 1;
            if (!interpolate)
            {
                return (this.Values[before], DataStatusType.Sample);
            }

            var fraction = (double)(time - this.Timestamps[before]) / (this.Timestamps[index] - this.Timestamps[before]);
            return (this.Values[before] + (fraction * (this.Values[index] - this.Values[before])), DataStatusType.Interpolated);
        }

        internal ParameterValues ToParameterValues()
        {
            var values = new ParameterValues(null);
            var status = Enumerable.Repeat(DataStatusType.Sample, this.Count).ToArray();
            values.AssignData(this.Count, this.Values.ToArray(), this.Timestamps.ToArray(), status);
            values.SampleCount = this.Count;
            return values;
        }
    }

    public interface ICompositeParameterDataAccess
    {
        event EventHandler Invalidated;

        event EventHandler UnderlyingDataSourceChanged;

        string ParameterIdentifier { get; }

        long? CurrentTime { get; }

        long SampleTime { get; }

        void GoTo(long time);

        void SetSampleIncrement(long increment);

        ParameterValues GetNextData(long[] timestamps, bool interpolate);

        ParameterValues GetNextData(long[] timestamps, SampleModeType sampleMode, bool interpolate);

        ParameterValues GetNextSamples(int sampleCount);

        ParameterValues GetNextSamples(long endTime);

        ParameterValues GetPreviousSamples(int sampleCount);

        ParameterValues GetPreviousSamples(long endTime);

        ParameterValues GetSamples(int maxSampleCount, long startTime, long endTime);

        ParameterValues GetAbsoluteSamples(int maxSampleCount, long startTime, long endTime);

        Dictionary<SessionKey, long?> GetSamplesCount(long startTime, long endTime);

        Dictionary<SessionKey, long?> GetSamplesCountEstimate(long startTime, long endTime);

        CompositeStatistics[] GetDataStatistics(long startTime, long length, bool weightedStatistics, StatisticOption statisticOption);
    }

    /// <summary>Reads one parameter of a composite session on the composite's time line, through a cursor.</summary>
    public class CompositeParameterDataAccess : ICompositeParameterDataAccess
    {
        private readonly CompositeSession compositeSession;
        private readonly object sync = new object();
        private Series? merged;

        internal CompositeParameterDataAccess(CompositeSession compositeSession, string identifier)
        {
            this.compositeSession = compositeSession;
            this.ParameterIdentifier = identifier;
            foreach (var session in compositeSession.Sessions)
            {
                session.NewDataArrived += this.OnDataChanged;
                var parameter = session.GetParameterOrDefault(identifier);
                if (parameter != null)
                {
                    parameter.UnderlyingDataSourceChanged += this.OnSourceChanged;
                }
            }

            compositeSession.OffsetChanged += this.OnDataChanged;
        }

        public event EventHandler Invalidated;

        public event EventHandler UnderlyingDataSourceChanged;

        public string ParameterIdentifier { get; }

        public long? CurrentTime { get; private set; }

        public long SampleTime { get; private set; } = 1_000_000;

        internal CompositeSession CompositeSession => this.compositeSession;

        public void GoTo(long time)
        {
            this.CurrentTime = time;
        }

        public void SetSampleIncrement(long increment)
        {
            this.SampleTime = increment;
        }

        public ParameterValues GetNextData(long[] timestamps, bool interpolate) => this.GetNextData(timestamps, SampleModeType.Interpolated, interpolate);

        /// <summary>
        /// One value per timestamp. The first and interpolated modes read the value at the timestamp;
        /// maximum and minimum take the extreme of the samples up to the next timestamp.
        /// </summary>
        public ParameterValues GetNextData(long[] timestamps, SampleModeType sampleMode, bool interpolate)
        {
            var series = this.Series();
            var data = new double[timestamps.Length];
            var status = new DataStatusType[timestamps.Length];
            for (var i = 0; i < timestamps.Length; i++)
            {
                var (value, state) = series.ValueAt(timestamps[i], interpolate && sampleMode == SampleModeType.Interpolated);
                if ((sampleMode == SampleModeType.Maximum || sampleMode == SampleModeType.Minimum) && i + 1 < timestamps.Length)
                {
                    var window = series.Slice(series.LowerBound(timestamps[i]), series.LowerBound(timestamps[i + 1]));
                    if (window.Count > 0)
                    {
                        value = sampleMode == SampleModeType.Maximum ? window.Values.Max() : window.Values.Min();
                        state = DataStatusType.Sample;
                    }
                }

                data[i] = value;
                status[i] = state;
            }

            var result = new ParameterValues(null);
            result.AssignData(timestamps.Length, data, timestamps.ToArray(), status);
            result.SampleCount = timestamps.Length;
            if (timestamps.Length > 0)
            {
                this.CurrentTime = timestamps[^1] + this.SampleTime;
            }

            return result;
        }

        public ParameterValues GetNextSamples(int sampleCount)
        {
            var series = this.Series();
            var from = series.LowerBound(this.CurrentTime ?? long.MinValue);
            var slice = series.Slice(from, from + Math.Max(0, sampleCount));
            this.MoveAfter(slice, series);
            return slice.ToParameterValues();
        }

        public ParameterValues GetNextSamples(long endTime)
        {
            var series = this.Series();
            var slice = series.Slice(series.LowerBound(this.CurrentTime ?? long.MinValue), series.UpperBound(endTime));
            this.CurrentTime = endTime + 1;
            return slice.ToParameterValues();
        }

        public ParameterValues GetPreviousSamples(int sampleCount)
        {
            var series = this.Series();
            var to = series.LowerBound(this.CurrentTime ?? long.MaxValue);
            var slice = series.Slice(to - Math.Max(0, sampleCount), to);
            if (slice.Count > 0)
            {
                this.CurrentTime = slice.Timestamps[0];
            }

            return slice.ToParameterValues();
        }

        public ParameterValues GetPreviousSamples(long endTime)
        {
            var series = this.Series();
            var slice = series.Slice(series.LowerBound(endTime), series.LowerBound(this.CurrentTime ?? long.MaxValue));
            this.CurrentTime = endTime;
            return slice.ToParameterValues();
        }

        /// <summary>The samples between two times; more than the maximum are thinned evenly.</summary>
        public ParameterValues GetSamples(int maxSampleCount, long startTime, long endTime) => Thin(this.Range(this.Series(), startTime, endTime), maxSampleCount).ToParameterValues();

        /// <summary>As <see cref="GetSamples"/>, with the times of the sessions themselves rather than the composite's.</summary>
        public ParameterValues GetAbsoluteSamples(int maxSampleCount, long startTime, long endTime)
        {
            var slice = Thin(this.Range(this.Series(), startTime, endTime), maxSampleCount);
            var times = slice.Timestamps.Select(this.compositeSession.ToSessionTime).ToArray();
            return new Series(times, slice.Values).ToParameterValues();
        }

        public Dictionary<SessionKey, long?> GetSamplesCount(long startTime, long endTime)
        {
            var counts = new Dictionary<SessionKey, long?>();
            foreach (var session in this.compositeSession.Sessions)
            {
                var parameter = session.GetParameterOrDefault(this.ParameterIdentifier);
                if (parameter == null)
                {
                    counts[session.Key] = null;
                    continue;
                }

                var series = this.SessionSeries(session, parameter);
                counts[session.Key] = this.Range(series, startTime, endTime).Count;
            }

            return counts;
        }

        /// <summary>The count from the sample rate of the parameter's channels, or the exact count when it has none.</summary>
        public Dictionary<SessionKey, long?> GetSamplesCountEstimate(long startTime, long endTime)
        {
            var counts = new Dictionary<SessionKey, long?>();
            foreach (var session in this.compositeSession.Sessions)
            {
                var parameter = session.GetParameterOrDefault(this.ParameterIdentifier) as ChannelBasedParameter;
                var interval = parameter?.Channels.Where(c => c.Interval > 0).Select(c => c.Interval).DefaultIfEmpty(0).Min() ?? 0;
                counts[session.Key] = interval > 0 ? Math.Max(0, (endTime - startTime) / interval) : this.GetSamplesCount(startTime, endTime)[session.Key];
            }

            return counts;
        }

        public CompositeStatistics[] GetDataStatistics(long startTime, long length, bool weightedStatistics, StatisticOption statisticOption)
        {
            var series = this.Series();
            var statistics = CompositeStatistics.Compute(series, startTime, startTime + length, weightedStatistics, statisticOption);
            var primary = this.compositeSession.PrimarySession;
            statistics.Lap = primary?.LapCollection.LastOrDefault(l => this.compositeSession.ToCompositeTime(l.StartTime) <= startTime);
            return new[] { statistics };
        }

        /// <summary>The merged samples of the composite's sessions on its time line.</summary>
        internal Series Series()
        {
            lock (this.sync)
            {
                if (this.merged.HasValue)
                {
                    return this.merged.Value;
                }

                var points = new List<(long Time, double Value)>();
                foreach (var session in this.compositeSession.Sessions)
                {
                    var parameter = session.GetParameterOrDefault(this.ParameterIdentifier);
                    if (parameter == null)
                    {
                        continue;
                    }

                    var series = this.SessionSeries(session, parameter);
                    for (var i = 0; i < series.Count; i++)
                    {
                        points.Add((this.compositeSession.ToCompositeTime(series.Timestamps[i]), series.Values[i]));
                    }
                }

                points.Sort((a, b) => a.Time.CompareTo(b.Time));
                this.merged = new Series(points.Select(p => p.Time).ToArray(), points.Select(p => p.Value).ToArray());
                return this.merged.Value;
            }
        }

        private Series SessionSeries(Session session, ParameterBase parameter) => parameter.GetSeries(session);

        private Series Range(Series series, long startTime, long endTime) => series.Slice(series.LowerBound(startTime), series.UpperBound(endTime));

        private static Series Thin(Series series, int maxSampleCount)
        {
            if (maxSampleCount <= 0 || series.Count <= maxSampleCount)
            {
                return series;
            }

            var step = (double)series.Count / maxSampleCount;
            var indices = Enumerable.Range(0, maxSampleCount).Select(i => (int)(i * step)).ToArray();
            return new Series(indices.Select(i => series.Timestamps[i]).ToArray(), indices.Select(i => series.Values[i]).ToArray());
        }

        private void MoveAfter(Series slice, Series series)
        {
            if (slice.Count > 0)
            {
                this.CurrentTime = slice.Timestamps[^1] + 1;
            }
            else if (series.Count > 0)
            {
                this.CurrentTime = Math.Max(this.CurrentTime ?? long.MinValue, series.Timestamps[^1] + 1);
            }
        }

        private void OnDataChanged(object sender, EventArgs e)
        {
            lock (this.sync)
            {
                this.merged = null;
            }

            this.Invalidated?.Invoke(this, EventArgs.Empty);
        }

        private void OnSourceChanged(object sender, EventArgs e)
        {
            lock (this.sync)
            {
                this.merged = null;
            }

            this.UnderlyingDataSourceChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    public interface ICompositeContainerParameterDataAccess
    {
        event EventHandler Invalidated;

        event EventHandler UnderlyingDataSourceChanged;

        string ParameterIdentifier { get; }

        bool IsDifferencePda { get; set; }

        void GoTo(long time);

        void SetSampleIncrement(long increment);

        Dictionary<CompositeSessionKey, ParameterValues> GetNextData(long[] timestamps, bool interpolate);

        Dictionary<CompositeSessionKey, ParameterValues> GetNextData(long[] timestamps, SampleModeType sampleMode, bool interpolate);

        Dictionary<CompositeSessionKey, ParameterValues> GetNextSamples(long endTime, bool useRelativeTimes = false);

        Dictionary<CompositeSessionKey, ParameterValues> GetNextSamples(int sampleCount);

        Dictionary<CompositeSessionKey, ParameterValues> GetPreviousSamples(long endTime);

        Dictionary<CompositeSessionKey, ParameterValues> GetPreviousSamples(int sampleCount);

        Dictionary<CompositeSessionKey, Dictionary<SessionKey, long?>> GetSamplesCount(long startTime, long endTime);

        Dictionary<CompositeSessionKey, Dictionary<SessionKey, long?>> GetSamplesCountEstimate(long startTime, long endTime);

        Dictionary<CompositeSessionKey, CompositeStatistics> GetDataStatistics(long startTime, long duration, bool weightedStatistics, StatisticOption statisticOption, bool isEndOfSession = false);
    }

    /// <summary>
    /// One parameter over the composite sessions of a container. As a difference access, every
    /// composite other than the first returns its values minus the first one's at the same times.
    /// </summary>
    public class CompositeContainerParameterDataAccess : ICompositeContainerParameterDataAccess
    {
        private readonly List<(CompositeSessionKey Key, CompositeParameterDataAccess Access)> accesses;

        internal CompositeContainerParameterDataAccess(List<(CompositeSessionKey Key, CompositeParameterDataAccess Access)> accesses, string parameterIdentifier)
        {
            this.accesses = accesses;
            this.ParameterIdentifier = parameterIdentifier;
            foreach (var (_, access) in accesses)
            {
                access.Invalidated += (s, e) => this.Invalidated?.Invoke(this, e);
                access.UnderlyingDataSourceChanged += (s, e) => this.UnderlyingDataSourceChanged?.Invoke(this, e);
            }
        }

        public event EventHandler Invalidated;

        public event EventHandler UnderlyingDataSourceChanged;

        public string ParameterIdentifier { get; }

        public bool IsDifferencePda { get; set; }

        public void GoTo(long time) => this.accesses.ForEach(a => a.Access.GoTo(time));

        public void SetSampleIncrement(long increment) => this.accesses.ForEach(a => a.Access.SetSampleIncrement(increment));

        public Dictionary<CompositeSessionKey, ParameterValues> GetNextData(long[] timestamps, bool interpolate) =>
            this.GetNextData(timestamps, SampleModeType.Interpolated, interpolate);

        public Dictionary<CompositeSessionKey, ParameterValues> GetNextData(long[] timestamps, SampleModeType sampleMode, bool interpolate)
        {
            var results = this.accesses.ToDictionary(a => a.Key, a => a.Access.GetNextData(timestamps, sampleMode, interpolate));
            if (!this.IsDifferencePda || this.accesses.Count < 2)
            {
                return results;
            }

            var reference = results[this.accesses[0].Key];
            foreach (var (key, _) in this.accesses.Skip(1))
            {
                var values = results[key];
                var difference = new double[values.Data.Length];
                var status = new DataStatusType[values.Data.Length];
                for (var i = 0; i < difference.Length; i++)
                {
                    difference[i] = values.Data[i] - reference.Data[i];
                    status[i] = values.DataStatus[i] == DataStatusType.Sample && reference.DataStatus[i] == DataStatusType.Sample ? DataStatusType.Sample : values.DataStatus[i] | reference.DataStatus[i];
                }

                var result = new ParameterValues(null);
                result.AssignData(difference.Length, difference, values.Timestamp, status);
                result.SampleCount = difference.Length;
                results[key] = result;
            }

            return results;
        }

        /// <summary>Samples up to a time; with relative times each composite's timestamps count from its own start.</summary>
        public Dictionary<CompositeSessionKey, ParameterValues> GetNextSamples(long endTime, bool useRelativeTimes = false)
        {
            return this.accesses.ToDictionary(a => a.Key, a =>
            {
                var values = a.Access.GetNextSamples(endTime);
                if (!useRelativeTimes || values.Timestamp == null)
                {
                    return values;
                }

                var start = a.Access.CompositeSession.StartTime;
                var relative = new ParameterValues(null);
                relative.AssignData(values.Data.Length, values.Data, values.Timestamp.Select(t => t - start).ToArray(), values.DataStatus);
                relative.SampleCount = values.SampleCount;
                return relative;
            });
        }

        public Dictionary<CompositeSessionKey, ParameterValues> GetNextSamples(int sampleCount) => this.accesses.ToDictionary(a => a.Key, a => a.Access.GetNextSamples(sampleCount));

        public Dictionary<CompositeSessionKey, ParameterValues> GetPreviousSamples(long endTime) => this.accesses.ToDictionary(a => a.Key, a => a.Access.GetPreviousSamples(endTime));

        public Dictionary<CompositeSessionKey, ParameterValues> GetPreviousSamples(int sampleCount) => this.accesses.ToDictionary(a => a.Key, a => a.Access.GetPreviousSamples(sampleCount));

        public Dictionary<CompositeSessionKey, Dictionary<SessionKey, long?>> GetSamplesCount(long startTime, long endTime) =>
            this.accesses.ToDictionary(a => a.Key, a => a.Access.GetSamplesCount(startTime, endTime));

        public Dictionary<CompositeSessionKey, Dictionary<SessionKey, long?>> GetSamplesCountEstimate(long startTime, long endTime) =>
            this.accesses.ToDictionary(a => a.Key, a => a.Access.GetSamplesCountEstimate(startTime, endTime));

        /// <summary>Statistics per composite; at the end of a session the range runs on to the composite's last sample.</summary>
        public Dictionary<CompositeSessionKey, CompositeStatistics> GetDataStatistics(long startTime, long duration, bool weightedStatistics, StatisticOption statisticOption, bool isEndOfSession = false)
        {
            return this.accesses.ToDictionary(a => a.Key, a =>
            {
                var length = isEndOfSession ? Math.Max(duration, a.Access.CompositeSession.EndTime - startTime) : duration;
                return a.Access.GetDataStatistics(startTime, length, weightedStatistics, statisticOption)[0];
            });
        }
    }

    /// <summary>Statistics of a parameter over a time range; results of several ranges combine exactly.</summary>
    public class CompositeStatistics
    {
        private double weight;
        private double weightedSum;
        private double weightedSquares;
        private double logSum;
        private int logCount;
        private double sumT;
        private double sumTT;
        private double sumTV;
        private double sumVV;
        private double regressionWeight;
        private double regressionSumV;

        public double DeltaValue => this.NumberOfSamples == 0 ? 0 : this.EndValue - this.StartValue;

        public double MaximumValue { get; private set; }

        public double MinimumValue { get; private set; }

        public long MaximumTime { get; private set; }

        public long MinimumTime { get; private set; }

        public DataStatusType MaximumStatus { get; private set; } = DataStatusType.Missing;

        public DataStatusType MinimumStatus { get; private set; } = DataStatusType.Missing;

        public double MeanValue => this.weight == 0 ? 0 : this.weightedSum / this.weight;

        public double StandardDeviation => this.weight == 0 ? 0 : Math.Sqrt(Math.Max(0, (this.weightedSquares / this.weight) - (this.MeanValue * this.MeanValue)));

        public double SumOfSampleValues { get; private set; }

        public double SumOfSquaredSampleValues { get; private set; }

        public double SumOfAbsoluteSampleValues { get; private set; }

        public int NumberOfSamples { get; private set; }

        public double AbsoluteMeanValue => this.NumberOfSamples == 0 ? 0 : this.SumOfAbsoluteSampleValues / this.NumberOfSamples;

        public double StartValue { get; private set; }

        public double EndValue { get; private set; }

        public double GeometricMeanValue => this.logCount == 0 ? 0 : Math.Exp(this.logSum / this.logCount);

        public double RegressionSlopeValue
        {
            get
            {
                var denominator = (this.regressionWeight * this.sumTT) - (this.sumT * this.sumT);
                return denominator == 0 ? 0 : ((this.regressionWeight * this.sumTV) - (this.sumT * this.regressionSumV)) / denominator;
            }
        }

        public double RegressionInterceptValue => this.regressionWeight == 0 ? 0 : (this.regressionSumV - (this.RegressionSlopeValue * this.sumT)) / this.regressionWeight;

        public double RegressionRSquaredValue
        {
            get
            {
                var n = this.regressionWeight;
                var sxy = (n * this.sumTV) - (this.sumT * this.regressionSumV);
                var sxx = (n * this.sumTT) - (this.sumT * this.sumT);
                var syy = (n * this.sumVV) - (this.regressionSumV * this.regressionSumV);
                return sxx == 0 || syy == 0 ? 0 : (sxy * sxy) / (sxx * syy);
            }
        }

        public Lap Lap { get; set; }

        private long StartTime { get; set; } = long.MaxValue;

        private long EndTime { get; set; } = long.MinValue;

        /// <summary>Statistics of the samples in [start, end]; weighted statistics weigh each sample by the time to the next one.</summary>
        public static CompositeStatistics Compute(Series series, long start, long end, bool weighted, StatisticOption option)
        {
            var result = new CompositeStatistics();
            var from = series.LowerBound(start);
            var to = series.UpperBound(end);
            var times = new List<long>();
            var values = new List<double>();
            for (var i = from; i < to; i++)
            {
                var duplicate = values.Count > 0 && values[^1] == series.Values[i];
                if (duplicate && (option.HasFlag(StatisticOption.IgnoreDuplicates) || option.HasFlag(StatisticOption.TreatDuplicatesAsOneValue)))
                {
                    continue;
                }

                times.Add(series.Timestamps[i]);
                values.Add(series.Values[i]);
            }

            if (option.HasFlag(StatisticOption.IncludeInterpolatedEndPoint) && series.Count > 0 && (times.Count == 0 || times[^1] < end) && end <= series.Timestamps[^1])
            {
                times.Add(end);
                values.Add(series.ValueAt(end, true).Value);
            }

            for (var i = 0; i < times.Count; i++)
            {
                var w = weighted ? (i + 1 < times.Count ? times[i + 1] - times[i] : Math.Max(0, end - times[i])) : 1.0;
                result.Add(times[i], values[i], weighted && times.Count > 1 ? w : 1.0);
            }

            return result;
        }

        public static CompositeStatistics CombineStatisticResults(IEnumerable<CompositeStatistics> results)
        {
            var combined = new CompositeStatistics();
            foreach (var r in results.Where(r => r != null && r.NumberOfSamples > 0).OrderBy(r => r.StartTime))
            {
                if (combined.NumberOfSamples == 0)
                {
                    combined.StartValue = r.StartValue;
                    combined.StartTime = r.StartTime;
                    combined.MaximumValue = r.MaximumValue;
                    combined.MaximumTime = r.MaximumTime;
                    combined.MaximumStatus = r.MaximumStatus;
                    combined.MinimumValue = r.MinimumValue;
                    combined.MinimumTime = r.MinimumTime;
                    combined.MinimumStatus = r.MinimumStatus;
                    combined.Lap = r.Lap;
                }
                else
                {
                    if (r.MaximumValue > combined.MaximumValue)
                    {
                        combined.MaximumValue = r.MaximumValue;
                        combined.MaximumTime = r.MaximumTime;
                        combined.MaximumStatus = r.MaximumStatus;
                    }

                    if (r.MinimumValue < combined.MinimumValue)
                    {
                        combined.MinimumValue = r.MinimumValue;
                        combined.MinimumTime = r.MinimumTime;
                        combined.MinimumStatus = r.MinimumStatus;
                    }
                }

                if (r.EndTime >= combined.EndTime)
                {
                    combined.EndValue = r.EndValue;
                    combined.EndTime = r.EndTime;
                }

                combined.NumberOfSamples += r.NumberOfSamples;
                combined.SumOfSampleValues += r.SumOfSampleValues;
                combined.SumOfSquaredSampleValues += r.SumOfSquaredSampleValues;
                combined.SumOfAbsoluteSampleValues += r.SumOfAbsoluteSampleValues;
                combined.weight += r.weight;
                combined.weightedSum += r.weightedSum;
                combined.weightedSquares += r.weightedSquares;
                combined.logSum += r.logSum;
                combined.logCount += r.logCount;
                combined.sumT += r.sumT;
                combined.sumTT += r.sumTT;
                combined.sumTV += r.sumTV;
                combined.sumVV += r.sumVV;
                combined.regressionWeight += r.regressionWeight;
                combined.regressionSumV += r.regressionSumV;
            }

            return combined;
        }

        private void Add(long time, double value, double w)
        {
            if (double.IsNaN(value))
            {
                return;
            }

            if (this.NumberOfSamples == 0)
            {
                this.StartValue = value;
                this.StartTime = time;
                this.MaximumValue = value;
                this.MinimumValue = value;
                this.MaximumTime = time;
                this.MinimumTime = time;
                this.MaximumStatus = DataStatusType.Sample;
                this.MinimumStatus = DataStatusType.Sample;
            }

            if (value > this.MaximumValue)
            {
                this.MaximumValue = value;
                this.MaximumTime = time;
            }

            if (value < this.MinimumValue)
            {
                this.MinimumValue = value;
                this.MinimumTime = time;
            }

            this.EndValue = value;
            this.EndTime = time;
            this.NumberOfSamples++;
            this.SumOfSampleValues += value;
            this.SumOfSquaredSampleValues += value * value;
            this.SumOfAbsoluteSampleValues += Math.Abs(value);
            this.weight += w;
            this.weightedSum += w * value;
            this.weightedSquares += w * value * value;
            if (value > 0)
            {
                this.logSum += Math.Log(value);
                this.logCount++;
            }

            var t = time / 1e9;
            this.regressionWeight += 1;
            this.sumT += t;
            this.sumTT += t * t;
            this.sumTV += t * value;
            this.sumVV += value * value;
            this.regressionSumV += value;
        }
    }
}
