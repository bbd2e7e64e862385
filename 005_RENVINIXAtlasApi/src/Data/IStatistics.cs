/*
 * Declares the statistics contracts. IStatistics holds computed values tied to a lap.
 * IStatisticsController registers parameter controllers at a StatisticLevel and refreshes
 * statistics for a composite session, and IStatisticsControllerFactory creates controllers.
 * IRangeConsumer tracks a point and a range, ITransientDataService adds and removes parameters and
 * data, and the enums select statistics, trends and trigger sources.
 */
using RENVINIX.Atlas.Api.Data.Sessions;
using SELNEVO.Core;

using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace RENVINIX.Atlas.Api.Data
{
    /// <summary>
    /// Every property is get-only, so the point and range change only through UpdatePoint and
    /// UpdateRange.
    /// </summary>
    public interface IRangeConsumer {
        long Point { get; }
        long RangeEnd { get; }
        long RangeLength { get; }
        long RangeStart { get; }
        void UpdatePoint(long dataPoint);
        void UpdateRange(long start, long end);
    }

    public interface IStatistics
    {
        double AbsoluteMeanValue { get; }
        double Delta { get; }
        double EndValue { get; }
        double GeometricMeanValue { get; }
        ILap Lap { get; }
        /// <summary>
        /// Maximum and Minimum each come with a DataStatusType and a long time, so an extreme is
        /// reported together with when it occurred.
        /// </summary>
        double Maximum { get; }
        DataStatusType MaximumStatus { get; }
        long MaximumTime { get; }
        double Mean { get; }
        double Minimum { get; }
        DataStatusType MinimumStatus { get; }
        long MinimumTime { get; }
        int NumberOfSamples { get; }
        double RegressionInterceptValue { get; }
        double RegressionRSquaredValue { get; }
        double RegressionSlopeValue { get; }
        double StandardDeviation { get; }
        double StartValue { get; }
        double SumOfAbsoluteSampleValues { get; }
        double SumOfSampleValues { get; }
        double SumOfSquaredSampleValues { get; }
    }

    public interface IStatisticsController : IDisposable
    {
        void ClearStatisticsRanges(IReadOnlyList<Parameters.IParameterSetController> parameterSetControllers);

        event EventHandler StatisticsRequestCompleted;
        event EventHandler EosStatisticsRequestCompleted;

        bool ShouldUpdate { get; set; }

        /// <summary>
        /// There are four overloads: by axis mapping over many set controllers with an optional
        /// forceRefresh, by explicit range and lap, by a lap-keyed dictionary, and by axis mapping
        /// for one set controller, where forceRefresh has no default.
        /// </summary>
        void RefreshDataStatistics(Sessions.ICompositeSessionController primarySessionController, AxisMapping.IXAxisMappingInstance xAxisMappingInstance, IEnumerable<Parameters.IParameterSetController> parameterSetControllers, bool forceRefresh = false);
        void RefreshDataStatistics(Sessions.ICompositeSessionController primarySessionController, IEnumerable<Parameters.IParameterSetController> parameterSetControllers, IDataRange range, ILap lap);
        void RefreshDataStatistics(Sessions.ICompositeSessionController primarySessionController, IDictionary<ILap, IEnumerable<Parameters.IParameterSetController>> parameterSetControllersByLap);
        /// <summary>
        /// Registration takes a list and a level with no default, while both unregister overloads
        /// default the level to StatisticLevel.All.
        /// </summary>
        void RegisterForStatistics(IReadOnlyList<Parameters.IParameterController> parameterController, StatisticLevel level);
        void RefreshDataStatistics(Sessions.ICompositeSessionController primarySessionController, AxisMapping.IXAxisMappingInstance xAxisMappingInstance, Parameters.IParameterSetController parameterSetController, bool forceRefresh);
        /// <summary>
        /// The Eos bounds are double distances, unlike the long timestamps used elsewhere, and the
        /// controllers arrive grouped per lap.
        /// </summary>
        void RefreshEosStatistics(Sessions.ICompositeSessionController primarySessionController, Parameters.IParameterSetController referenceParameter, AxisMapping.IXAxisMappingInstance xAxisMappingInstance, bool isLive, IDictionary<ILap, IEnumerable<Parameters.IParameterController>> parameterControllersByLap, double eosDistanceStart, double eosDistanceEnd);
        void UpdatePrimarySessionTimebase(IDataRange timebase);
        void UnregisterFromStatistics(Parameters.IParameterController parameterController, StatisticLevel level = StatisticLevel.All);
        void UnregisterFromStatistics(IReadOnlyList<Parameters.IParameterController> parameterControllers, StatisticLevel level = StatisticLevel.All);
    }

    public interface IStatisticsControllerFactory
    {
        IStatisticsController Create();
    }

    public interface ITransientDataService
    {
        /// <summary>
        /// One form takes a start time and an interval with the values, and the other takes a
        /// timestamps array beside the values array.
        /// </summary>
        bool AddData(Sessions.ICompositeSessionController compositeSession, String parameterIdentifier, Int64 startTime, Int64 interval, Double[] values);
        bool AddData(Sessions.ICompositeSessionController compositeSession, String parameterIdentifier, Int64[] timestamps, Double[] values);
        bool AddParameter(Sessions.ICompositeSessionController compositeSession, String identifier, String name, String description, String[] groups, Double minimum, Double maximum);
        bool RemoveData(Sessions.ICompositeSessionController compositeSession, String parameterIdentifier);
        bool RemoveParameter(Sessions.ICompositeSessionController compositeSession, String parameterIdentifier);
    }

    /// <summary>
    /// Flag values combine by bit; for example, Min | Max | Mean is 14. The aliases share values,
    /// so Average equals Mean at 8.
    /// </summary>
    [Flags]
    public enum StatisticOption
    {
        /// <summary>
        /// All is -1, which has every bit set in two's complement, so it contains every option.
        /// </summary>
        All = -1,
        /// <summary>
        /// None is 1, a real bit rather than zero, so HasFlag(None) is true only when that bit is
        /// set.
        /// </summary>
        None = 1,
        /// <summary>
        /// Display orders 1 to 5 rank Min, Max, Mean, Delta and StandardDeviation, in that order.
        /// </summary>
        [Display(Order = 1)]
        Min = 2,
        [Display(Order = 2)]
        Max = 4,
        [Display(Order = 3)]
        Mean = 8,
        Start = 16,
        End = 32,
        Change = 64,
        Range = 128,
        AbsoluteMean = 256,
        GeometricMean = 512,
        [Display(Order = 5)]
        StandardDeviation = 1024,
        Slope = 2048,
        SlopeIntercept = 4096,
        SlopeRSquared = 8192,
        [Display(Order = 4)]
        Delta = 16384,
        // Names other versions use.
        Average = Mean,
        Chg = Change,
        Maximum = Max,
        Minimum = Min,
        StdDev = StandardDeviation,
        Eos = 1 << 15,
        IgnoreDuplicates = 1 << 16,
        IncludeInterpolatedEndPoint = 1 << 17,
        LapEnd = 1 << 18,
        LapStart = 1 << 19,
        Statistic = 1 << 20,
        StatsForChannelList = 1 << 21,
        TreatDuplicatesAsOneValue = 1 << 22
    }

    /// <summary>
    /// Values run 0 to 15 in sequence rather than as bits, so a direct cast to StatisticOption
    /// misreads them: TrendType.Mean is 3, which reads as None | Min.
    /// </summary>
    public enum TrendType
    {
        None = 0,
        Min = 1,
        Max = 2,
        Mean = 3,
        Start = 4,
        End = 5,
        Change = 6,
        Range = 7,
        AbsoluteMean = 8,
        GeometricMean = 9,
        StandardDeviation = 10,
        Slope = 11,
        SlopeIntercept = 12,
        SlopeRSquared = 13,
        Delta = 14,
        EndOfStraight = 15
    }

    /// <summary>
    /// Stored as short. Default is 2, so default(TriggerSource) is PitStraight, not Default.
    /// </summary>
    public enum TriggerSource : short
    {
        PitStraight = 0,
        PitLane = 1,
        Default = 2,
        Start = 3,
        End = 4,
        Unknown = 5,
        DisplayRange = 6,
    }
}
