/*
 * Describes a statistics request for one parameter set over a data range and lap, at a given
 * statistic level and option. An optional x-axis mapping instance and request type can be
 * supplied. The short constructor makes a fresh Guid and chains to the full one. The full
 * constructor assigns a sequence number and reads whether to weight statistics from the parameter
 * set.
 */
using System;
using System.Threading;

using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.AxisMapping;
using RENVINIX.Atlas.Api.Data;
using RENVINIX.Atlas.Api.Data.Parameters;
using RENVINIX.Atlas.Api.Data.Request;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Platform.Data.Request
{
    internal class DataStatisticsRequest : IDataStatisticsRequest
    {
        /// <summary>
        /// Belongs to this class only, separate from BaseRequest, so these ids are unique among
        /// statistics requests only.
        /// </summary>
        private static long requestIdCounter;

        /// <summary>
        /// Uses Guid.NewGuid() for the DataRequestId, so two requests built this way never share
        /// one.
        /// </summary>
        public DataStatisticsRequest(CompositeSessionContainerKey compositeSessionContainerKey,
                                     IParameterSetController parameterSetController,
                                     IDataRange range,
                                     ILap lap,
                                     StatisticLevel statisticLevel,
                                     StatisticOption statisticOption,
                                     IXAxisMappingInstance xAxisMappingInstance = null,
                                     StatisticRequestType statisticRequestType = default):this(
            Guid.NewGuid(), 
            compositeSessionContainerKey, 
            parameterSetController, 
            range, 
            lap, 
            statisticLevel, 
            statisticOption, 
            xAxisMappingInstance,
            statisticRequestType)
        { }

        public DataStatisticsRequest(Guid dataRequestId, 
            CompositeSessionContainerKey compositeSessionContainerKey,
            IParameterSetController parameterSetController,
            IDataRange range,
            ILap lap,
            StatisticLevel statisticLevel,
            StatisticOption statisticOption,
            IXAxisMappingInstance xAxisMappingInstance = null, 
            StatisticRequestType statisticRequestType = default)
        {
            // Atomic increment, so concurrent constructions get distinct ids; the first request
            // gets 1.
            RequestId = Interlocked.Increment(ref requestIdCounter);
            CompositeSessionContainerKey = compositeSessionContainerKey;
            Parameter = parameterSetController;
            DataRange = range;
            StatisticLevel = statisticLevel;
            StatisticOption = statisticOption;
            DataRequestId = dataRequestId;
            Lap = lap;
            StatisticRequestType = statisticRequestType;
            // Read once at construction and stored as a bool, so later changes on the controller
            // are not reflected. If FirstAvailableParameterController is null, the
            // null-conditional gives null and the ?? turns it into false. A null
            // parameterSetController throws NullReferenceException here.
            WeightedStatistics = parameterSetController.FirstAvailableParameterController?.WeightedStatistics ?? false;
            XAxisMappingInstance = xAxisMappingInstance;    
        }

        public CompositeSessionContainerKey CompositeSessionContainerKey { get; }
        public IDataRange DataRange { get; }
        public Guid DataRequestId { get; }
        public ILap Lap { get; }
        public IParameterSetController Parameter { get; }
        public long RequestId { get; }
        public StatisticLevel StatisticLevel { get; }
        public StatisticOption StatisticOption { get; }
        public StatisticRequestType StatisticRequestType { get; }
        public bool WeightedStatistics { get; }
        public IXAxisMappingInstance XAxisMappingInstance { get; }
    }
}
