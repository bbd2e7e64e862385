/*
 * Wraps a composite-container parameter data access object so that callers get Atlas statistics
 * and samples keyed by composite session. Each public call forwards to the wrapped object.
 * Statistic options and sample modes are translated into SqlRace types before the call, and
 * statistics results are rebuilt as Atlas Statistics objects. The constructor copies the parameter
 * identifier and hooks the wrapped object's Invalidated and UnderlyingDataSourceChanged events,
 * which only raise flags on the base class. Disposing managed resources detaches those handlers
 * again.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Data;
using RENVINIX.Atlas.Api.Data.ParameterDataAccess;
using SELNEVO.Core;
using MESL.SqlRace.Domain;
using MESL.SqlRace.Enumerators;

namespace RENVINIX.Atlas.Platform.Data.Adapters
{
	/// <summary>
	/// The handlers attached in the constructor hold a reference to this instance, so the wrapped
	/// object keeps it reachable until it is disposed through the base class.
	/// </summary>
	[ExcludeFromCodeCoverage]
	internal sealed class CompositeContainerPdaAdapter : PdaAdapterBase, ICompositeContainerPdaAdapter
	{
		/// <summary>
		/// Every public method delegates to this source, and its events drive the base-class flags.
		/// </summary>
		private readonly ICompositeContainerParameterDataAccess compositeContainerParameterDataAccess;
		private readonly ILogger logger;

		/// <summary>
		/// ParameterIdentifier is read from the wrapped object once, here, before the event
		/// handlers are attached.
		/// </summary>
		public CompositeContainerPdaAdapter(ICompositeContainerParameterDataAccess compositeContainerParameterDataAccess, ILogger logger)
		{
			this.compositeContainerParameterDataAccess = compositeContainerParameterDataAccess;
			ParameterIdentifier = this.compositeContainerParameterDataAccess.ParameterIdentifier;
			this.logger = logger;
			SubscribeToEvents();
		}

		/// <summary>
		/// Converts each composite session's statistics entry, field by field, into an Atlas
		/// Statistics object under the same key. A lap passed in is attached to every entry.
		/// Without one, each entry's own lap is wrapped in a LapAdapter, or left null when the
		/// entry has none.
		/// </summary>
		public Dictionary<CompositeSessionKey, IStatistics> GetDataStatistics(long startTimeStamp, long duration, bool weightStatistics, StatisticOption statisticOption, ILap lap = null, bool isEos = false)
		{
			var MESLStatisticsResults = compositeContainerParameterDataAccess.GetDataStatistics(startTimeStamp, duration,
				weightStatistics, ConvertToStatisticOption(statisticOption), isEos);
			return MESLStatisticsResults.ToDictionary(item => item.Key,
				compositeStatistic =>
				{
					double delta = compositeStatistic.Value.DeltaValue;
					double maximum = compositeStatistic.Value.MaximumValue;
					double minimum = compositeStatistic.Value.MinimumValue;
					double mean = compositeStatistic.Value.MeanValue;
					double standardDeviation = compositeStatistic.Value.StandardDeviation;
					long maximumTime = compositeStatistic.Value.MaximumTime;
					long minimumTime = compositeStatistic.Value.MinimumTime;
					SELNEVO.Core.DataStatusType maximumStatus = compositeStatistic.Value.MaximumStatus;
					SELNEVO.Core.DataStatusType minimumStatus = compositeStatistic.Value.MinimumStatus;
					double sumOfSampleValues = compositeStatistic.Value.SumOfSampleValues;
					double sumOfSquaredSampleValues = compositeStatistic.Value.SumOfSquaredSampleValues;
					int numberOfSamples = compositeStatistic.Value.NumberOfSamples;
					ILap statisticLap = lap ?? (compositeStatistic.Value.Lap == null
						? (ILap)null
						: new Lap(new LapAdapter(compositeStatistic.Value.Lap)));
					double absoluteMean = compositeStatistic.Value.AbsoluteMeanValue;
					double sumOfAbsoluteSampleValues = compositeStatistic.Value.SumOfAbsoluteSampleValues;
					double startValue = compositeStatistic.Value.StartValue;
					double endValue = compositeStatistic.Value.EndValue;
					double geometricMean = compositeStatistic.Value.GeometricMeanValue;
					double regressionIntercept = compositeStatistic.Value.RegressionInterceptValue;
					double regressionSlope = compositeStatistic.Value.RegressionSlopeValue;
					double regressionRSquared = compositeStatistic.Value.RegressionRSquaredValue;
					return (IStatistics)new Api.Data.Statistics(delta, maximum, minimum, mean, standardDeviation, maximumTime, minimumTime, maximumStatus, minimumStatus, sumOfSampleValues, sumOfSquaredSampleValues, numberOfSamples, statisticLap, absoluteMean, sumOfAbsoluteSampleValues, startValue, endValue, geometricMean, regressionIntercept, regressionSlope, regressionRSquared);
				});
		}

		/// <summary>
		/// The sample mode is converted first, see ConvertToSqlRaceType. If the wrapped call
		/// throws, the error is logged and swallowed. dataResult is not reassigned in that case, so
		/// the caller still holds whatever dictionary it passed in.
		/// </summary>
		public void GetNextData(long[] timestamps, SampleMode sampleMode, bool interpolate, ref Dictionary<CompositeSessionKey, ParameterValues> dataResult)
		{
			try
			{
				dataResult = compositeContainerParameterDataAccess.GetNextData(timestamps, ConvertToSqlRaceType(sampleMode), interpolate);
			}
			catch (Exception e)
			{
				logger.Error("CompositeContainerParameterDataAccess.GetNextData failed for session :: This is a known issue that is being addressed after which this message will be removed :: Possible cause is an unload of a session during data retrieval.", e);
			}
		}

		/// <summary>
		/// This overload handles failure the same way as the one above, but does no sample-mode
		/// translation.
		/// </summary>
		public void GetNextData(long[] timestamps, bool interpolate, ref Dictionary<CompositeSessionKey, ParameterValues> dataResult)
		{
			try
			{
				dataResult = compositeContainerParameterDataAccess.GetNextData(timestamps, interpolate);
			}
			catch (Exception e)
			{
				logger.Error("CompositeContainerParameterDataAccess.GetNextData failed for session :: This is a known issue that is being addressed after which this message will be removed :: Possible cause is an unload of a session during data retrieval.", e);
			}
		}

		/// <summary>
		/// This and the remaining public data members pass straight through and do not catch
		/// exceptions, unlike the two GetNextData overloads.
		/// </summary>
		public Dictionary<CompositeSessionKey, ParameterValues> GetNextSamples(long endTime, bool useRelativeTimes = false)
		{
			return compositeContainerParameterDataAccess.GetNextSamples(endTime, useRelativeTimes);
		}

		public Dictionary<CompositeSessionKey, ParameterValues> GetNextSamples(int sampleCount)
		{
			return compositeContainerParameterDataAccess.GetNextSamples(sampleCount);
		}

		public Dictionary<CompositeSessionKey, ParameterValues> GetPreviousSamples(long endTime)
		{
			return compositeContainerParameterDataAccess.GetPreviousSamples(endTime);
		}

		public Dictionary<CompositeSessionKey, ParameterValues> GetPreviousSamples(int sampleCount)
		{
			return compositeContainerParameterDataAccess.GetPreviousSamples(sampleCount);
		}

		public Dictionary<CompositeSessionKey, Dictionary<SessionKey, long?>> GetSamplesCount(long startTime, long endTime)
		{
			return compositeContainerParameterDataAccess.GetSamplesCount(startTime, endTime);
		}

		public Dictionary<CompositeSessionKey, Dictionary<SessionKey, long?>> GetSamplesCountEstimate(long startTime, long endTime)
		{
			return compositeContainerParameterDataAccess.GetSamplesCountEstimate(startTime, endTime);
		}

		public void GoTo(long time)
		{
			compositeContainerParameterDataAccess.GoTo(time);
		}

		public void SetSampleIncrement(long increment)
		{
			compositeContainerParameterDataAccess.SetSampleIncrement(increment);
		}

		/// <summary>
		/// Writes IsDifferencePda on the wrapped object directly; this adapter keeps no copy of the
		/// value.
		/// </summary>
		public void SetPdaDifference(bool value)
		{
			compositeContainerParameterDataAccess.IsDifferencePda = value;
		}

		/// <summary>
		/// Detaches the two handlers attached in the constructor, so the wrapped object no longer
		/// calls back into a disposed adapter.
		/// </summary>
		protected override void OnDisposeManagedResources()
		{
			UnsubscribeFromEvents();
		}

		/// <summary>
		/// Only FirstValue, MaximumValue and MinimumValue map to their own SqlRace mode. Every
		/// other SampleMode, including the interpolated maximum and minimum modes, falls back to
		/// Interpolated.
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
		/// When IgnoreDuplicates is set, this also turns on TreatDuplicatesAsOneValue and
		/// IncludeInterpolatedEndPoint. The XOR runs only when a flag is absent, so it always sets
		/// and never clears: IgnoreDuplicates alone becomes IgnoreDuplicates,
		/// TreatDuplicatesAsOneValue and IncludeInterpolatedEndPoint together. The result is cast
		/// by its underlying value to the SqlRace enum, so the flag values of both enums must line
		/// up.
		/// </summary>
		private MESL.SqlRace.Domain.Infrastructure.DataPipeline.StatisticOption ConvertToStatisticOption(StatisticOption
			statisticOption)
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
		/// Marks the adapter stale through the base-class IsInvalidated flag; nothing is reloaded
		/// here.
		/// </summary>
		private void HandleInvalidated(object sender, EventArgs e)
		{
			IsInvalidated = true;
		}

		/// <summary>
		/// Sets RequireCacheClearance so that whoever reads the flag clears data cached from the
		/// previous source.
		/// </summary>
		private void HandleUnderlyingDataSourceChanged(object sender, EventArgs e)
		{
			RequireCacheClearance = true;
		}

		private void SubscribeToEvents()
		{
			compositeContainerParameterDataAccess.Invalidated += HandleInvalidated;
			compositeContainerParameterDataAccess.UnderlyingDataSourceChanged += HandleUnderlyingDataSourceChanged;
		}

		private void UnsubscribeFromEvents()
		{
			compositeContainerParameterDataAccess.Invalidated -= HandleInvalidated;
			compositeContainerParameterDataAccess.UnderlyingDataSourceChanged -= HandleUnderlyingDataSourceChanged;
		}
	}
}
