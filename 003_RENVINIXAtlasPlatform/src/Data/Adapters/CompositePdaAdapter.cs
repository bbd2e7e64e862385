/*
 * Adapts a single composite parameter data access object to the Atlas API. Sample reads, data
 * statistics, cursor positioning and sample increment all pass through to the wrapped object.
 * Statistic options and sample modes are translated into SqlRace types on the way in, and
 * CompositeStatistics are rebuilt as Atlas Statistics on the way out. Multi-range requests are
 * merged with CompositeStatistics.CombineStatisticResults. Sample-window reads are timed with a
 * metrics timer, and on failure they are logged and return null. The constructor hooks Invalidated
 * and UnderlyingDataSourceChanged to set base-class flags, and managed disposal unhooks them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Data;
using RENVINIX.Atlas.Api.Data.ParameterDataAccess;
using RENVINIX.Atlas.Api.Diagnostics;
using RENVINIX.Atlas.Platform.Diagnostics;
using RENVINIX.Atlas.Platform.Interfaces.Data;
using SELNEVO.Core;
using MESL.SqlRace.Domain;
using MESL.SqlRace.Enumerators;

namespace RENVINIX.Atlas.Platform.Data.Adapters
{
	/// <summary>
	/// Event handlers attached in the constructor reference this instance, so the wrapped object
	/// keeps it reachable until it is disposed.
	/// </summary>
	[ExcludeFromCodeCoverage]
	internal sealed class CompositePdaAdapter : PdaAdapterBase, ICompositePdaAdapter
	{
		/// <summary>
		/// Supplies the timers wrapped around the four sample-window reads.
		/// </summary>
		private readonly IAtlasMetrics atlasMetrics;
		private readonly ICompositeParameterDataAccess compositeParameterDataAccess;
		private readonly RENVINIX.Atlas.Api.Core.Diagnostics.ILogger logger;
		/// <summary>
		/// Used only by the sample-count overload of GetNextData, to build its timestamp grid.
		/// </summary>
		private readonly ITimestampService timestampService;

		public CompositePdaAdapter(ICompositeParameterDataAccess compositeParameterDataAccess, IAtlasMetrics atlasMetrics, RENVINIX.Atlas.Api.Core.Diagnostics.ILogger logger, ITimestampService timestampService)
		{
			this.compositeParameterDataAccess = compositeParameterDataAccess;
			this.atlasMetrics = atlasMetrics;
			this.logger = logger;
			this.timestampService = timestampService;

			ParameterIdentifier = compositeParameterDataAccess.ParameterIdentifier;

			SubscribeToEvents();
		}

		/// <summary>
		/// Absolute and plain sample reads share the private GetSamples, which picks the wrapped
		/// call by a flag.
		/// </summary>
		public ParameterValues GetAbsoluteSamples(int maxSampleCount, long startTime, long endTime)
		{
			return GetSamples(true, maxSampleCount, startTime, endTime);
		}

		/// <summary>
		/// Reads only the first CompositeStatistics element, so an empty result array throws
		/// IndexOutOfRangeException. lap is always returned as null, whatever the data holds.
		/// </summary>
		[ExcludeFromNDependAnalysis]
		public void GetDataStatistics(long start, long length, StatisticOption statisticOption, bool weightedStatistics, out double delta, out double maximum, out double minimum, out double mean, out double standardDeviation, out long maximumTime, out long minimumTime, out DataStatusType maximumStatus, out DataStatusType minimumStatus, out double sumOfSampleValues, out double sumOfSquaredSampleValues, out int numberOfSamples, out ILap lap, out double absoluteMean, out double sumOfAbsoluteSampleValues, out double startValue, out double endValue, out double geometricMeanValue, out double regressionInterceptValue, out double regressionSlopeValue, out double regressionRSquaredValue)
		{
			CompositeStatistics[] compositeStatistics = compositeParameterDataAccess.GetDataStatistics(start, length, weightedStatistics, ConvertToStatisticOption(statisticOption));
			delta = compositeStatistics[0].DeltaValue;
			maximum = compositeStatistics[0].MaximumValue;
			minimum = compositeStatistics[0].MinimumValue;
			mean = compositeStatistics[0].MeanValue;
			standardDeviation = compositeStatistics[0].StandardDeviation;
			maximumTime = compositeStatistics[0].MaximumTime;
			minimumTime = compositeStatistics[0].MinimumTime;
			maximumStatus = compositeStatistics[0].MaximumStatus;
			minimumStatus = compositeStatistics[0].MinimumStatus;
			sumOfSampleValues = compositeStatistics[0].SumOfSampleValues;
			sumOfSquaredSampleValues = compositeStatistics[0].SumOfSquaredSampleValues;
			numberOfSamples = compositeStatistics[0].NumberOfSamples;
			absoluteMean = compositeStatistics[0].AbsoluteMeanValue;
			sumOfAbsoluteSampleValues = compositeStatistics[0].SumOfAbsoluteSampleValues;
			startValue = compositeStatistics[0].StartValue;
			endValue = compositeStatistics[0].EndValue;
			geometricMeanValue = compositeStatistics[0].GeometricMeanValue;
			regressionInterceptValue = compositeStatistics[0].RegressionInterceptValue;
			regressionSlopeValue = compositeStatistics[0].RegressionSlopeValue;
			regressionRSquaredValue = compositeStatistics[0].RegressionRSquaredValue;
			lap = null;
		}

		/// <summary>
		/// Queries each non-empty range separately and merges the results that contain samples with
		/// CombineStatisticResults. Zero-length ranges are skipped before any query. A range equal
		/// to previousRange skips the query and reuses the current statisticsResult. First() throws
		/// if the wrapped call returns no element for a range. When no result with samples remains,
		/// a default Statistics is returned rather than null.
		/// </summary>
		public IStatistics GetDataStatistics(IReadOnlyList<IDataRange> ranges, StatisticOption statisticOption, bool weightedStatistics = false)
		{
			var convertedStatisticOption = ConvertToStatisticOption(statisticOption);
			List<CompositeStatistics> compositeStatisticsResults = new List<CompositeStatistics>();
			IDataRange previousRange = new DataRange(-1, -1);
			CompositeStatistics statisticsResult = new CompositeStatistics();

			foreach (var range in ranges)
			{
				if (range.Length == 0)
				{
					continue;
				}

				if (!range.Equals(previousRange))
				{
					statisticsResult = compositeParameterDataAccess.GetDataStatistics(range.Start, range.Length, weightedStatistics, convertedStatisticOption).First();
				}

				// Results with zero samples are left out, so they take no part in the merge.
				if (statisticsResult.NumberOfSamples > 0)
				{
					compositeStatisticsResults.Add(statisticsResult);
				}
			}

			if (!compositeStatisticsResults.Any())
			{
				return new RENVINIX.Atlas.Api.Data.Statistics();
			}

			var combinedStatistics = CompositeStatistics.CombineStatisticResults(compositeStatisticsResults);
			return ConvertCompositeStatisticsToAtlasStatistics(combinedStatistics);
		}
		/// <summary>
		/// There are three outcomes. A zero-length range gives statistics built from an empty
		/// CompositeStatistics, with no query made. An empty query result gives null. Otherwise the
		/// first element is converted. Callers must handle both the empty case and the null case.
		/// </summary>
		public IStatistics GetDataStatistics(IDataRange range, StatisticOption statisticOption, bool weightedStatistics = false)
		{
			if (range.Length == 0)
			{
				return ConvertCompositeStatisticsToAtlasStatistics(new CompositeStatistics());
			}
			var convertedStatisticOption = ConvertToStatisticOption(statisticOption);
			var results = compositeParameterDataAccess.GetDataStatistics(range.Start, range.Length, weightedStatistics, convertedStatisticOption);
			if (results.Empty())
			{
				return null;
			}

			CompositeStatistics statisticsResult = results.First();
			return ConvertCompositeStatisticsToAtlasStatistics(statisticsResult);
		}

		/// <summary>
		/// Applies the same translation as the container adapter: IgnoreDuplicates forces
		/// TreatDuplicatesAsOneValue and IncludeInterpolatedEndPoint on, then the value is cast by
		/// its underlying number to the SqlRace enum.
		/// </summary>
		private MESL.SqlRace.Domain.Infrastructure.DataPipeline.StatisticOption ConvertToStatisticOption(StatisticOption statisticOption)
		{
			if (statisticOption.HasFlag(StatisticOption.IgnoreDuplicates))
			{
				if (!statisticOption.HasFlag(StatisticOption.TreatDuplicatesAsOneValue))
				{
					statisticOption ^= StatisticOption.TreatDuplicatesAsOneValue;
				}

				if (!statisticOption.HasFlag(StatisticOption.IncludeInterpolatedEndPoint))
				{
					statisticOption ^= StatisticOption.IncludeInterpolatedEndPoint;
				}
			}
			return (MESL.SqlRace.Domain.Infrastructure.DataPipeline.StatisticOption)statisticOption;
		}

		/// <summary>
		/// Both timestamp-array overloads pass through without catching exceptions.
		/// </summary>
		public ParameterValues GetNextData(long[] timestamps, bool interpolate)
		{
			return compositeParameterDataAccess.GetNextData(timestamps, interpolate);
		}

		public ParameterValues GetNextData(long[] timestamps, SampleMode sampleMode, bool interpolate)
		{
			return compositeParameterDataAccess.GetNextData(timestamps, ConvertToSqlRaceType(sampleMode), interpolate);
		}

		/// <summary>
		/// Builds numberOfSamples timestamps from the wrapped object's CurrentTime, using its
		/// SampleTime as the step. It fetches data at those timestamps and copies the channel that
		/// matches the sample mode into data. The output arrays are allocated before the
		/// CurrentTime check, so when CurrentTime has no value the caller gets arrays of defaults
		/// (0 and the default status), not null.
		/// </summary>
		public void GetNextData(int numberOfSamples, SampleMode sampleMode, bool interpolate, out double[] data, out DataStatusType[] status)
		{
			data = new double[numberOfSamples];
			status = new DataStatusType[numberOfSamples];

			var currenttime = compositeParameterDataAccess.CurrentTime;
			if (!currenttime.HasValue) return;

			TimestampValuesBase timestampValues = new TimestampValuesBase();
			timestampValues.AllocTimestamps(numberOfSamples);

			timestampService.GenerateLinearTimestamps(currenttime.Value, compositeParameterDataAccess.SampleTime,
				numberOfSamples, timestampValues);

			// ConvertToSqlRaceType sends MaximumInterpolated and MinimumInterpolated as
			// Interpolated, while the switch below picks DataMax or DataMin for them.
			ParameterValues samples = compositeParameterDataAccess.GetNextData(timestampValues.Timestamp, ConvertToSqlRaceType(sampleMode), interpolate);

			switch (sampleMode)
			{
				case SampleMode.FirstValue:
					// Array.Copy copies exactly numberOfSamples elements, so each source array
					// must be at least that long or ArgumentException is thrown.
					Array.Copy(samples.DataFirst, data, numberOfSamples);
					break;
				case SampleMode.MaximumValue:
				case SampleMode.MaximumInterpolated:
					Array.Copy(samples.DataMax, data, numberOfSamples);
					break;
				case SampleMode.MinimumValue:
				case SampleMode.MinimumInterpolated:
					Array.Copy(samples.DataMin, data, numberOfSamples);
					break;
				default:
					Array.Copy(samples.Data, data, numberOfSamples);
					break;
			}

			Array.Copy(samples.DataStatus, status, numberOfSamples);
		}

		/// <summary>
		/// Each sample-window read runs inside a metrics timer that is disposed when the call
		/// returns or throws. A failure is logged and becomes a null return, so callers must check
		/// for null. All four reads, including the previous-sample ones, record under
		/// GetNextSamplesSqlRace.
		/// </summary>
		public ParameterValues GetNextSamples(int sampleCount)
		{
			try
			{
				using (atlasMetrics.GetMetricTimer(MetricDefinitions.GetNextSamplesSqlRace))
				{
					return compositeParameterDataAccess.GetNextSamples(sampleCount);
				}
			}
			catch (Exception e)
			{
				logger.Error("CompositeParameterDataAccess.GetNextSamples failed for session :: This is a known issue that is being addressed after which this message will be removed", e);
			}

			return null;
		}

		public ParameterValues GetNextSamples(long endTime)
		{
			try
			{
				using (atlasMetrics.GetMetricTimer(MetricDefinitions.GetNextSamplesSqlRace))
				{
					return compositeParameterDataAccess.GetNextSamples(endTime);
				}
			}
			catch (Exception e)
			{
				logger.Error("CompositeParameterDataAccess.GetNextSamples failed for session :: This is a known issue that is being addressed after which this message will be removed", e);
			}

			return null;
		}

		public ParameterValues GetPreviousSamples(int sampleCount)
		{
			try
			{
				using (atlasMetrics.GetMetricTimer(MetricDefinitions.GetNextSamplesSqlRace))
				{
					return compositeParameterDataAccess.GetPreviousSamples(sampleCount);
				}
			}
			catch (Exception e)
			{
				logger.Error("CompositeParameterDataAccess.GetPreviousSamples failed for session :: This is a known issue that is being addressed after which this message will be removed", e);
			}

			return null;
		}

		public ParameterValues GetPreviousSamples(long endTime)
		{
			try
			{
				using (atlasMetrics.GetMetricTimer(MetricDefinitions.GetNextSamplesSqlRace))
				{
					return compositeParameterDataAccess.GetPreviousSamples(endTime);
				}
			}
			catch (Exception e)
			{
				logger.Error("CompositeParameterDataAccess.GetPreviousSamples failed for session :: This is a known issue that is being addressed after which this message will be removed", e);
			}

			return null;
		}

		public ParameterValues GetSamples(int maxSampleCount, long startTime, long endTime)
		{
			return GetSamples(false, maxSampleCount, startTime, endTime);
		}

		/// <summary>
		/// On failure this returns an empty dictionary instead of null, so a failed count looks
		/// like no sessions. The estimate below is not wrapped and lets exceptions through.
		/// </summary>
		public Dictionary<SessionKey, long?> GetSamplesCount(long startTimestamp, long endTimestamp)
		{
			try
			{
				return compositeParameterDataAccess.GetSamplesCount(startTimestamp, endTimestamp);
			}
			catch (Exception e)
			{
				logger.Error("CompositeParameterDataAccess.GetSamplesCount failed", e);
				return new Dictionary<SessionKey, long?>();
			}
		}

		public Dictionary<SessionKey, long?> GetSamplesCountEstimate(long startTimestamp, long endTimestamp)
		{
			return compositeParameterDataAccess.GetSamplesCountEstimate(startTimestamp, endTimestamp);
		}

		public void GoTo(long time)
		{
			compositeParameterDataAccess.GoTo(time);
		}

		public void SetSampleIncrement(long increment)
		{
			compositeParameterDataAccess.SetSampleIncrement(increment);
		}

		/// <summary>
		/// Returns the wrapped object's SampleTime, the same step used to build timestamps in the
		/// sample-count GetNextData.
		/// </summary>
		public long GetSampleIncrement()
		{
			return compositeParameterDataAccess.SampleTime;
		}

		protected override void OnDisposeManagedResources()
		{
			UnsubscribeFromEvents();
		}

		/// <summary>
		/// Copies every CompositeStatistics field into the Atlas Statistics constructor. A SqlRace
		/// lap is wrapped in a LapAdapter, and a missing one stays null.
		/// </summary>
		private IStatistics ConvertCompositeStatisticsToAtlasStatistics(CompositeStatistics compositeStatistics)
		{
			return new RENVINIX.Atlas.Api.Data.Statistics(compositeStatistics.DeltaValue, compositeStatistics.MaximumValue, compositeStatistics.MinimumValue, compositeStatistics.MeanValue, compositeStatistics.StandardDeviation, compositeStatistics.MaximumTime, compositeStatistics.MinimumTime, compositeStatistics.MaximumStatus, compositeStatistics.MinimumStatus, compositeStatistics.SumOfSampleValues, compositeStatistics.SumOfSquaredSampleValues, compositeStatistics.NumberOfSamples, compositeStatistics.Lap == null
				? (ILap)null
				: new Lap(new LapAdapter(compositeStatistics.Lap)), compositeStatistics.AbsoluteMeanValue, compositeStatistics.SumOfAbsoluteSampleValues, compositeStatistics.StartValue, compositeStatistics.EndValue, compositeStatistics.GeometricMeanValue, compositeStatistics.RegressionInterceptValue, compositeStatistics.RegressionSlopeValue, compositeStatistics.RegressionRSquaredValue);
		}

		/// <summary>
		/// Uses the same mapping as the container adapter: only FirstValue, MaximumValue and
		/// MinimumValue get their own SqlRace type, and everything else becomes Interpolated.
		/// </summary>
		private static SampleModeType ConvertToSqlRaceType(SampleMode sampleMode)
		{
			var sampleModeType = SampleModeType.Interpolated;
			switch (sampleMode)
			{
				case SampleMode.FirstValue:
					sampleModeType = SampleModeType.First;
					break;

				case SampleMode.MaximumValue:
					sampleModeType = SampleModeType.Maximum;
					break;

				case SampleMode.MinimumValue:
					sampleModeType = SampleModeType.Minimum;
					break;
			}

			return sampleModeType;
		}

		/// <summary>
		/// absolute selects GetAbsoluteSamples over GetSamples. A null result from either call is
		/// returned as null, not replaced by an empty set.
		/// </summary>
		private ParameterValues GetSamples(bool absolute, int maxSampleCount, long startTime, long endTime)
		{
			ParameterValues parameterValues;

			if (absolute)
			{
				parameterValues = compositeParameterDataAccess.GetAbsoluteSamples(maxSampleCount, startTime, endTime);
			}
			else
			{
				parameterValues = compositeParameterDataAccess.GetSamples(maxSampleCount, startTime, endTime);
			}
			if (parameterValues == null)
			{
				return null;
			}
			return parameterValues;
		}

		/// <summary>
		/// Sets the base-class IsInvalidated flag; code that reads the flag decides how to react.
		/// </summary>
		private void HandleInvalidated(object sender, EventArgs args)
		{
			IsInvalidated = true;
		}

		/// <summary>
		/// Sets RequireCacheClearance so that any cache built on the previous data source gets
		/// cleared.
		/// </summary>
		private void HandleUnderlyingDataSourceChanged(object sender, EventArgs args)
		{
			RequireCacheClearance = true;
		}

		private void SubscribeToEvents()
		{
			compositeParameterDataAccess.Invalidated += HandleInvalidated;
			compositeParameterDataAccess.UnderlyingDataSourceChanged += HandleUnderlyingDataSourceChanged;
		}

		private void UnsubscribeFromEvents()
		{
			compositeParameterDataAccess.Invalidated -= HandleInvalidated;
			compositeParameterDataAccess.UnderlyingDataSourceChanged -= HandleUnderlyingDataSourceChanged;
		}
	}
}
